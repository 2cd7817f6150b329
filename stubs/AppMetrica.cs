// Stand-in for AppMetrica (AppMetrica.Instance, YandexAppMetricaConfig,
// YandexAppMetricaUserProfileUpdate): an analytics service is not rebuilt; the object in the scene
// activates it, and reported events and errors are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class YandexAppMetricaConfig {
    public string ApiKey;
}

public class YandexAppMetricaUserProfileUpdate {
    public string AttributeName, MethodName, Key;
    public object[] Values;
    public YandexAppMetricaUserProfileUpdate(string attributeName, string methodName, string key = null, params object[] values) {
        AttributeName = attributeName;
        MethodName = methodName;
        Key = key;
        Values = values;
    }
}

public interface IYandexAppMetrica {
    event Action<YandexAppMetricaConfig> OnActivation;
    void ReportEvent(string message, Dictionary<string, object> parameters);
    void ReportError(string condition, string stackTrace);
}

/// <summary>The plug-in's object: on Start it activates the service with its key.</summary>
public class AppMetrica : MonoBehaviour, IYandexAppMetrica {
    static AppMetrica service;
    public static IYandexAppMetrica Instance { get { return service ?? (service = new AppMetrica()); } }
    public string ApiKey;
    public event Action<YandexAppMetricaConfig> OnActivation;

    void Start() {
        ((AppMetrica)Instance).OnActivation?.Invoke(new YandexAppMetricaConfig { ApiKey = ApiKey });
    }
    public void ReportEvent(string message, Dictionary<string, object> parameters) {
        Debug.Log("AppMetrica event " + message + " " + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value)));
    }
    public void ReportError(string condition, string stackTrace) {
        Debug.Log("AppMetrica error " + condition + " " + stackTrace);
    }
}
