<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.EditAccessDSNPage, Minonex.Services.ODBC.Frontend" %>
