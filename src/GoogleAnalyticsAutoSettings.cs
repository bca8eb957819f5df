/*
 * Copies the application's product name, identifier and version into the GoogleAnalyticsV3
 * component when the object awakes, then logs the three values. Because of ExecuteInEditMode,
 * Awake also runs in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(GoogleAnalyticsV3))]
[ExecuteInEditMode]
public class GoogleAnalyticsAutoSettings : MonoBehaviour {
    /// <summary>
    /// Must be assigned in the Inspector; RequireComponent ensures the component exists but does
    /// not fill this field.
    /// </summary>
    public GoogleAnalyticsV3 googleAnalyticsV3;

	void Awake ()
    {
        UpdateName();
    }

    public void UpdateName()
    {
        string platform = "Unknown";

        platform = "Android";

        googleAnalyticsV3.productName = Application.productName ;
        googleAnalyticsV3.bundleIdentifier = Application.identifier;
        // The version gets a platform suffix; for example, version 1.2 gives "1.2_Android".
        googleAnalyticsV3.bundleVersion = string.Format("{0}_{1}", Application.version, platform);

        Debug.LogFormat("productName {0}", googleAnalyticsV3.productName);
        Debug.LogFormat("bundleIdentifier {0}", googleAnalyticsV3.bundleIdentifier);
        Debug.LogFormat("bundleVersion {0}", googleAnalyticsV3.bundleVersion);
    }

    void Update () {
	
	}

}
