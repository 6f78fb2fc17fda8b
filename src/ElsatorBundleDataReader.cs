/*
 * Groups the parsed element lists of one bundle, one list per element kind. Each list stays null
 * until assigned, because no field has an initializer.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using LitJson;

public class ElsatorBundleDataReader
{
    public List<ElsatorMediaReader> medias;
    public List<ElsatorHotspotReader> hotspots;
    public List<ElsatorLinkReader> links;
    public List<ElsatorActionReader> actions;
    public List<ElsatorInputReader> inputs;
    public List<ElsatorBrandingReader> brandings;
    public List<ElsatorFolderReader> folders;
    public List<ElsatorEffectReader> effects;
    public List<ElsatorQuestionReader> questions;
}
