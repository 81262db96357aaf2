<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.logs.async_status" %>
