/*
 * Passes this object's GoogleAnalyticsV3 component to AnalyticsSingleton.Init when the object
 * awakes.
 */
using UnityEngine;

[RequireComponent(typeof(GoogleAnalyticsV3))]
public class GoogleAnalyticsSingletonInit : MonoBehaviour
{
    void Awake()
    {
        AnalyticsSingleton.Init(GetComponent<GoogleAnalyticsV3>());
    }
}
