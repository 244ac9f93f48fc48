// Stand-in for the Branch Metrics Unity SDK (Branch, BranchEvent, BranchEventType, BranchCurrencyType): events recorded with their data.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Stubs;

public enum BranchEventType
{
    PURCHASE
}

// ISO 4217 codes the store may report a price in.
public enum BranchCurrencyType
{
    AED, ARS, AUD, BRL, CAD, CHF, CLP, CNY, COP, CZK, DKK, EGP, EUR, GBP, HKD, HUF, IDR, ILS, INR, JPY, KRW, KZT, MXN,
    MYR, NGN, NOK, NZD, PEN, PHP, PKR, PLN, QAR, RON, RUB, SAR, SEK, SGD, THB, TRY, TWD, UAH, USD, VND, ZAR
}

public class BranchEvent
{
    private readonly string _name;
    private readonly Dictionary<string, string> _data = new Dictionary<string, string>();
    private float? _revenue;
    private BranchCurrencyType? _currency;

    public BranchEvent(string customEventName)
    {
        _name = customEventName;
    }

    public BranchEvent(BranchEventType eventType)
    {
        _name = eventType.ToString();
    }

    public void AddCustomData(string key, string value)
    {
        _data[key] = value;
    }

    public void SetRevenue(float revenue)
    {
        _revenue = revenue;
    }

    public void SetCurrency(BranchCurrencyType currency)
    {
        _currency = currency;
    }

    public override string ToString()
    {
        return _name
            + (_revenue.HasValue ? " revenue " + _revenue.Value.ToString(CultureInfo.InvariantCulture) : "")
            + (_currency.HasValue ? " " + _currency.Value : "")
            + " {" + string.Join(", ", _data.Select(p => p.Key + "=" + p.Value)) + "}";
    }
}

public class Branch
{
    /// <summary>
    /// Only records the event in the stub log; the Branch SDK sends it to Branch's servers.
    /// </summary>
    public static void sendEvent(BranchEvent branchEvent)
    {
        StubLog.Record("Branch", "event " + branchEvent);
    }
}
