<%@ Page Language="C#" %><!DOCTYPE html>
<html><head><meta charset="utf-8"><title>Minonex Pro</title></head><body>
<p><%= Minonex.Lib.UI.I18N.GlobalStrings.GetString("MSGID_PASSWORD_SENT") %></p>
<p><a href="Login.aspx"><%= Minonex.Lib.UI.I18N.GlobalStrings.GetString("MSGID_LOGIN") %></a></p>
</body></html>
