<%@ WebService Language="C#" Class="Minonex.WebServices.HostingWS" %>
