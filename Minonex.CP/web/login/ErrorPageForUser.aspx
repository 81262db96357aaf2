<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.login.ErrorPageForUserPage" %>
