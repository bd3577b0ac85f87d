<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        PMUC1.CreatePageMenu(Request["Page"]);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Menu</title></head>
<body>
    <ft:PageMenu ID="PMUC1" runat="server" />
</body>
</html>
