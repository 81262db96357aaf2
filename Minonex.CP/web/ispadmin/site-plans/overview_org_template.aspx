<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.site_plans.overview_user_template" %>
