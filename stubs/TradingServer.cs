// Stand-in for the trading back end, a host: sign-in, the users' orders, the order server's queue and
// second-level authentication, over stubs/TradingServer.xml read into memory once.
using System;
using System.Data;
using System.Linq;
using System.Web.Hosting;
using LORVETRO.TradingBL;

public static class TradingServer
{
    static readonly DataSet Data = new DataSet();

    static TradingServer()
    {
        Data.ReadXml(HostingEnvironment.MapPath("~/stubs/TradingServer.xml"));
    }

    static DataRow FindUser(string column, string value)
    {
        return Data.Tables["User"].Select().FirstOrDefault(row => (string)row[column] == value);
    }

    public static User SignIn(string userCode)
    {
        lock (Data)
        {
            DataRow row = FindUser("UserCode", userCode);
            if (row == null)
                return null;
            User user = new User { UserInfo = new UserInfo { OCMsmqpath = (string)row["OCMsmqpath"] } };
            foreach (DataColumn column in row.Table.Columns)
            {
                var field = typeof(User).GetField(column.ColumnName);
                if (field != null)
                    field.SetValue(user, Convert.ChangeType(row[column], field.FieldType));
            }
            return user;
        }
    }

    public static DataTable GetOrders(string userCode)
    {
        lock (Data)
            return new DataView(Data.Tables["Order"], "UserCode = '" + userCode + "'", "", DataViewRowState.CurrentRows).ToTable();
    }

    // CANCEL|userCode|gatewayOrderNo|... cancels that order while it is Pending.
    public static void Send(string queuePath, string message)
    {
        string[] fields = message.Split('|');
        lock (Data)
        {
            foreach (DataRow order in Data.Tables["Order"].Rows)
            {
                if (fields[0] == "CANCEL" && (string)order["UserCode"] == fields[1]
                    && (string)order["GatewayOrderNo"] == fields[2] && (string)order["Status"] == "Pending")
                    order["Status"] = "Cancelled";
            }
        }
    }

    public static string CheckPin(string userId, string pin)
    {
        lock (Data)
            return (string)FindUser("UserId", userId)["Pin"] == pin ? "0|Authenticated" : "1|Invalid security pin.";
    }

    // The new pin goes to the console, where a text message would go.
    public static string NewPin(string userId)
    {
        string pin = new Random().Next(100000, 1000000).ToString();
        lock (Data)
            FindUser("UserId", userId)["Pin"] = pin;
        Console.WriteLine("New security pin for user " + userId + ": " + pin);
        return "0|" + DateTime.Now.ToString("dd-MMM-yyyy|HH:mm:ss");
    }
}
