/*
 * Plays the effect's attached audio when applied, and reports download needs from its destination
 * when one is set, otherwise from the base class.
 */
using UnityEngine;

public class ElsatorEffect : ElsatorBase3d
{

	public ElsatorEffect ()
	{
	}

  override public string get_class_name() {
    return "input";
  }

  public virtual void apply() {
    if (audio0 != null) {
      audio0.play_audio();
    }
  }

  public override CacheFileRequest download_required() {
    Debug.Log("input: download_required() ");
    if (destination != null) {
      return destination.download_required();
    }

    return base.download_required();
  }
}
