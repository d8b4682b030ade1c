using System.Collections;
using UnityEngine;

public abstract class Metrics
{

    private static Metrics currentMetric;

    private static System.Action<DB.Events.Region_Opened> regionOpenedHandler;

    public Metrics()
    {
    }

    public static void Init()
    {
        currentMetric = new YandexMetrica();
        DB.Events.Manager.onRegionOpened += Manager_onRegionOpened;
    }
    private static void Manager_onRegionOpened(DB.Events.Region_Opened evnt)
    {
        UnityEngine.Debug.Log("Region Event! " + evnt.regionId);
        int silver = DB.Progress.PlayerState.silver;
        switch (evnt.regionId)
        {
            case 1:
                silver = (silver + 5000) / 10000 * 10000;
                break;
            case 2:
                silver = (silver + 5000) / 10000 * 10000;
                break;
            case 3:
                silver = (silver + 5000) / 10000 * 10000;
                break;
        }
        Hashtable ht = new Hashtable(5);
        ht["silver"] = silver;
        ht["level"] = DB.Progress.PlayerState.level;
        LogEvent("region.open", new MetricEventParam("region." + evnt.regionId,
              new MetricEventParam("pers", ht)));
    }

    public static void LogError(string errorMessage, string stackTrace)
    {
        currentMetric._LogError(errorMessage, stackTrace);
    }

    public static void LogEvent(string eventName)
    {
        currentMetric._LogEvent(eventName);
    }

    public static void LogEvent(string eventName, params MetricEventParam[] data)
    {
        currentMetric._LogEvent(eventName, data);
    }

    protected virtual void _LogEvent(string eventName, params MetricEventParam[] data)
    {

    }

    protected virtual void _LogEvent(string eventName)
    {
    }

    protected virtual void _LogError(string errortext, string stackTrace)
    {
    }

    protected virtual void _Flush()
    {
    }
}

public class YandexMetrica : Metrics
{

#if UNITY_ANDROID

    #region // #Inspector APPMETRICA
    public YandexMetrica()
    {
    }

    protected override void _LogEvent(string eventName)
    {
        AppMetrica.Instance.ReportEvent(eventName);
    }

    protected override void _LogEvent(string eventName, params MetricEventParam[] data)
    {
        System.Collections.Hashtable ht = new System.Collections.Hashtable(data.Length);
        for (int i = 0; i < data.Length; i++)
        {
            MetricEventParam param = data[i];
            ht.Add(param.name, param.value);
        }

        AppMetrica.Instance.ReportEvent(eventName, ht);

    }

    protected override void _LogError(string errortext, string stackTrace)
    {
        AppMetrica.Instance.ReportError(errortext, stackTrace);
    }
    #endregion

#endif

#if UNITY_IPHONE

    #region // #Inspector APPMETRICA
    public YandexMetrica()
    {
    }

    protected override void _LogEvent(string eventName)
    {
        AppMetrica.Instance.ReportEvent(eventName);
    }

    protected override void _LogEvent(string eventName, params MetricEventParam[] data)
    {
        System.Collections.Hashtable ht = new System.Collections.Hashtable(data.Length);
        for (int i = 0; i < data.Length; i++)
        {
            MetricEventParam param = data[i];
            ht.Add(param.name, param.value);
        }

        AppMetrica.Instance.ReportEvent(eventName, ht);

    }

    protected override void _LogError(string errortext, string stackTrace)
    {
        AppMetrica.Instance.ReportError(errortext, stackTrace);
    }
    #endregion

#endif

}
