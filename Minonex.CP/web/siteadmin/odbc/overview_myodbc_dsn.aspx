<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.OverviewMyODBCDSNPage, Minonex.Services.ODBC.Frontend" %>
