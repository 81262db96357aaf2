<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.reseller_plans.edit_reseller_template" %>
