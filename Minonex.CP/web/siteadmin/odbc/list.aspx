<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.odbc_list, Minonex.Services.ODBC.Frontend" %>
