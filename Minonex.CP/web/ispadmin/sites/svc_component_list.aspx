<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.sites.service_component_list" %>
