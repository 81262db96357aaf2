<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.appliance.view_license" %>
