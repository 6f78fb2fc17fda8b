/*
 * Holds one bundle's content as eleven public lists, one per element kind, with no logic of its
 * own.
 */
using System.Collections.Generic;

public class ElsatorBundleData
{
  public List<ElsatorTask> tasks;
  public List<ElsatorMedia> medias;
  public List<ElsatorHotspot> hotspots;
  public List<ElsatorLink> links;
  public List<ElsatorAction> actions;
  public List<ElsatorInput> inputs;
  public List<ElsatorBranding> brandings;
  public List<ElsatorFile> files;
  public List<ElsatorFolder> folders;
  public List<ElsatorEffect> effects;
  public List<ElsatorQuestion> questions;
}
