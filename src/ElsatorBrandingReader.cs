/*
 * Data holder for a branding entry. active_branding is static and shared by every instance, and
 * children lets entries form a tree beside the parent id string. Level ids and order start at -1.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class ElsatorBrandingReader : ElsatorBaseReader
{
    public static ElsatorBranding active_branding = null;
    public ElsatorTemplate template;
    public int branding_level_id = -1;
    public int template_level_id = -1;
    public string thumbnail_path = string.Empty;
    public string preview_path = string.Empty;
    public string contents_path = string.Empty;
    public string text = string.Empty;
    public string enable = string.Empty;
    public bool removed = false;
    public string parent = string.Empty;
    public int order = -1;
    public List<ElsatorBrandingReader> children = new List<ElsatorBrandingReader>();
    public bool multiple = false;
}
