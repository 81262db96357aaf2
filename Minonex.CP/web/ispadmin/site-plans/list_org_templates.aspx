<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.site_plans.list_org_templates" %>
