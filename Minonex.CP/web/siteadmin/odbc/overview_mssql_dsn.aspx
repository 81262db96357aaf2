<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.OverviewMSSQLDSNPage, Minonex.Services.ODBC.Frontend" %>
