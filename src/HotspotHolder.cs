/*
 * Holds the label, shadow label and icon of a hotspot item for other code to fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotspotHolder : MonoBehaviour
{
    public Text label;
    public Text label_shadow;
    public RawImage icon;
}
