<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.sites.AdvancedSettings" %>
