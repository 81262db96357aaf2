<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.usage.overview" %>
