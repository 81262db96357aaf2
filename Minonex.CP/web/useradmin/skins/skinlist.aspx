<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.useradmin.Skins.UASkinList" %><form id="form1" runat="server"></form>
