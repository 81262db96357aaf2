<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.Services.ODBC.odbc_overviewpage, Minonex.Services.ODBC.Frontend" %>
