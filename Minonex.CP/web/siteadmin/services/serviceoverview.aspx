<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.siteadmin.services.service_overview" %>
