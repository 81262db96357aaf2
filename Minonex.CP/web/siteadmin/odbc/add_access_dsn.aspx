<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.AddAccessDSNPage, Minonex.Services.ODBC.Frontend" %>
