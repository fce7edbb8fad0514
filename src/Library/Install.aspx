<%@ Page Language="C#" Inherits="MvcEnterprise.Library.Install" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>安装</title></head>
<body><table><tr><td id="state" runat="server"></td></tr></table></body>
</html>
