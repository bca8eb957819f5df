/*
 * Persists the chosen screen orientation by name under "orientation", applies it on construction
 * and on every set, and sets Unity's autorotation flags to match.
 */
using Loto.Utility;
using UnityEngine;

namespace Loto
{
    public class ScreenModel
    {
        PlayerPrefsString lastOrientation;

        public ScreenModel()
        {
            lastOrientation = new PlayerPrefsString("orientation", ScreenOrientation.Landscape.ToString("G"));
            // Applying the stored value here makes the saved orientation take effect as soon as
            // the model is built.
            updateAutorotation(Orientation);
        }

        public ScreenOrientation Orientation
        {
            get
            {
                // Reading collapses stored names: exactly "Portrait" gives Portrait, any name
                // containing "Landscape" gives Landscape, and everything else, PortraitUpsideDown
                // included, gives AutoRotation. Storing LandscapeRight therefore reads back as
                // Landscape.
                return lastOrientation.Value == ScreenOrientation.Portrait.ToString("G") ? 
                    ScreenOrientation.Portrait : lastOrientation.Value.Contains("Landscape") ? ScreenOrientation.Landscape : ScreenOrientation.AutoRotation;
            }
            set
            {
                lastOrientation.Value = value.ToString("G");
                updateAutorotation(value);
            }
        }

        private void updateAutorotation(ScreenOrientation value)
        {
            Screen.orientation = value;
            // AutoRotation enables all four directions; any landscape value enables both landscape
            // sides, and either portrait value enables both portrait sides.
            Screen.autorotateToLandscapeLeft = value == ScreenOrientation.AutoRotation
                     || value == ScreenOrientation.LandscapeLeft
                     || value == ScreenOrientation.Landscape
                     || value == ScreenOrientation.LandscapeRight;
            Screen.autorotateToLandscapeRight = value == ScreenOrientation.AutoRotation
                     || value == ScreenOrientation.LandscapeLeft
                     || value == ScreenOrientation.Landscape
                     || value == ScreenOrientation.LandscapeRight;
            Screen.autorotateToPortrait = value == ScreenOrientation.AutoRotation
                || value == ScreenOrientation.Portrait
                || value == ScreenOrientation.PortraitUpsideDown;
            Screen.autorotateToPortraitUpsideDown = value == ScreenOrientation.AutoRotation
                || value == ScreenOrientation.Portrait
                || value == ScreenOrientation.PortraitUpsideDown;
        }
    }
}
