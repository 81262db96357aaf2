<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.AddMyODBCDSNPage, Minonex.Services.ODBC.Frontend" %>
