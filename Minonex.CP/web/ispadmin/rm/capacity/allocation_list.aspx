<%@ Page Language="C#" AutoEventWireup="false" Inherits="Minonex.CP.ispadmin.rm.capacity.allocation_list" %>
