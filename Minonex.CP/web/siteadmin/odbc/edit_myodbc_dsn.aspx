<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.EditMyODBCDSNPage, Minonex.Services.ODBC.Frontend" %>
