<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.AddMSSQLDSNPage, Minonex.Services.ODBC.Frontend" %>
