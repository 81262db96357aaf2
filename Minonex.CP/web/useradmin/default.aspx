<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.useradmin.summary.edit" %>
