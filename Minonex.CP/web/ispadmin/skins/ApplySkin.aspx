<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.siteadmin.Skins.SAApplySkin" %>
