<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.EditMSSQLDSNPage, Minonex.Services.ODBC.Frontend" %>
