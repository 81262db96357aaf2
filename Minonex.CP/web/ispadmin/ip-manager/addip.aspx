<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.ip_manager.addIPAddress" %>
