<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.reseller.force_delete_page" %>
