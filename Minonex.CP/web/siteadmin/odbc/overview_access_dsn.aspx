<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.OverviewAccessDSNPage, Minonex.Services.ODBC.Frontend" %>
