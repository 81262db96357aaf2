<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.appliance.system_time" %>
