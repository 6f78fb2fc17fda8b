/*
 * Shows a hotspot's video on this GameObject's renderer and scales it to the video's aspect ratio
 * once the player reports its size. Update watches the public hotspot field: a new value starts
 * loading through the image's assign_video. A null hotspot, or a non-sticky one once Core's
 * hotspot_visiblity falls to zero, triggers clear. Both MediaPlayerCtrl and AVPro MediaPlayer
 * components are handled, whichever one assign_video leaves on the object.
 */
using UnityEngine;

public class HotspotVideoBehaviour : HotspotDeferredBehaviour
{
    public ElsatorHotspot hotspot;

    private ElsatorHotspot last_hotspot;

    private void Start ()
    {
        // Zero scale keeps the quad invisible until a video size is known.
        gameObject.transform.localScale = Vector3.zero;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        if (hotspot != null) {
            // Draws only when the hotspot's layout matches this behaviour's layout.
            GetComponent<Renderer>().enabled = hotspot.layout == layout;
        }

        if (hotspot == null || (!hotspot.stick && Core.get_instance().hotspot_visiblity <= 0.0f)) {
            clear();
        }

        // Only a changed hotspot starts a load; once last_hotspot matches, later frames skip this
        // block. clear above nulls both fields, so a null hotspot never reaches the dereference
        // below.
        if (last_hotspot != hotspot) {
            last_hotspot = hotspot;

            if (hotspot.image != null) {
                if (hotspot.image.element == "video") {
                    gameObject.GetComponent<Renderer>().enabled = true;
                    // Reset to zero so the previous video's size doesn't show while the new one
                    // loads.
                    gameObject.transform.localScale = Vector3.zero;

                    loading_started();

                    Debug.Log("hotspot.image.assign_video");
                    hotspot.image.assign_video(
                        gameObject,
                        (go) => {
                            // Base height is 20, or 32 for fullscreen, scaled by image_size as a
                            // percent: image_size 50 gives 10, or 16 for fullscreen.
                            float size_multiplier = hotspot.image_size / 100.0f;
                            float size = 20.0f * size_multiplier;

                            if (hotspot.layout == "fullscreen") {
                                size = 32.0f * size_multiplier;
                            }

                            MediaPlayerCtrl media_player_ctrl = go.GetComponent<MediaPlayerCtrl>();
                            if (media_player_ctrl != null) {
                                media_player_ctrl.on_loop = (m) => {
                                    Debug.Log("on_loop");

                                    hotspot.on_video_loop();
                                };
                                media_player_ctrl.on_ready = (m) => {
                                    float w = m.GetVideoWidth();
                                    float h = m.GetVideoHeight();

                                    if (w > 0.0f && h > 0.0f) {
                                        float aspect_ratio = w / h;
                                        // Width follows the video's aspect ratio, so 1920x1080 at
                                        // size 20 gives about 35.6 by 20.
                                        m.gameObject.transform.localScale = new Vector3((size * aspect_ratio), size, size);
                                    } else {
                                        // Unknown dimensions fall back to a 1.5 aspect ratio, i.e.
                                        // 30 by 20 at size 20.
                                        m.gameObject.transform.localScale = new Vector3((size * 1.5f), size, size);
                                    }
                                };
                            }

                            RenderHeads.Media.AVProVideo.MediaPlayer avpromedia_player = go.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
                            if (avpromedia_player != null) {
                                avpromedia_player.on_loop = (m) => {
                                    Debug.Log("on_loop");

                                    hotspot.on_video_loop();
                                };

                                avpromedia_player.Events.AddListener((m, event_type, err) => {
                                    // The AVPro player is sized on its first ready frame, using
                                    // the same rule as above.
                                    if (event_type == RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FirstFrameReady) {
                                        float w = avpromedia_player.Info.GetVideoWidth();

                                        float h = avpromedia_player.Info.GetVideoHeight();

                                        if (w > 0.0f && h > 0.0f) {
                                            float aspect_ratio = w / h;
                                            go.transform.localScale = new Vector3((size * aspect_ratio), size, size);
                                        } else {
                                            go.transform.localScale = new Vector3((size * 1.5f), size, size);
                                        }
                                    }
                                });
                            }

                            // Runs as soon as the handlers are attached, not when the video
                            // becomes ready.
                            loading_end();
                        });
                } else {
                    // A non-video image clears the hotspot, so nothing is shown for it.
                    clear();
                }
            }
        }
    }

    public void clear ()
    {
        last_hotspot = null;
        hotspot = null;
        // Also destroys any MediaPlayerCtrl or AVPro MediaPlayer attached here; Unity carries out
        // Destroy at the end of the frame.
        gameObject.GetComponent<Renderer>().enabled = false;
        MediaPlayerCtrl media_player_ctrl = gameObject.GetComponent<MediaPlayerCtrl>();
        if (media_player_ctrl != null) {
            Destroy(media_player_ctrl);
        }
        RenderHeads.Media.AVProVideo.MediaPlayer media_player = gameObject.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
        if (media_player != null) {
            Destroy(media_player);
        }
    }
}
