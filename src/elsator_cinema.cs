/*
 * Builds and runs the panoramic viewing scene for ElsatorMedia.active_media. on_start reads the
 * auto-reset setting, registers this instance in the static active field, sets VR rendering from
 * dual_view on Cardboard QR devices, then calls apply. apply runs clear, which tears down the
 * scene level, hotspots, screens, player, rotations and canvases, and then play, which builds the
 * screen meshes, assigns the image or video and recenters the view. Each frame on_update forwards
 * to the active media, records the horizontal head heading, reports gaze pitch and yaw, and polls
 * zip extraction. Overlay canvases live in canvas_instances keyed by prefab name, so add_canvas
 * keeps at most one instance per name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using System;
using System.Collections.Generic;
using System.Linq;

using RenderHeads.Media.AVProVideo;

public class elsator_cinema : elsator_base
{
	/// <summary>
	/// Set in on_start, so the running cinema scene can be reached statically.
	/// </summary>
	public static elsator_cinema active = null;

	private bool is_editor_mode = false;
	/// <summary>
	/// Rotated by touch look and by head recentering; update_vision removes its rotation from the
	/// gaze before reporting.
	/// </summary>
	public GameObject root_touch_object;
	/// <summary>
	/// Parent for the scene level, the media content and the editor link.
	/// </summary>
	public GameObject root_object;
	/// <summary>
	/// Innermost of the nested yaw, pitch and roll transforms set from the media's angles; the
	/// screens are parented under it so they inherit all three.
	/// </summary>
	public GameObject roll_object;
	public GameObject pitch_object;
	public GameObject yaw_object;
	public ElravexHead head_component;

	private MediaPlayerCtrl control;
	private ElsatorMedia media;
	/// <summary>
	/// screen_right stays null for mono media, when the dual shader draws both eyes on one mesh, or
	/// when dual_view is off.
	/// </summary>
	private GameObject screen_left;
	private GameObject screen_right;
	private GameObject right_yaw;
	private GameObject right_pitch;
	private GameObject right_roll;

	/// <summary>
	/// Layout the current screens were built for; prepare_screens rebuilds them when the media's
	/// layout differs.
	/// </summary>
	private VRUtils.VRType vr_type = VRUtils.VRType.Spherical;
#region RenderHeads.Media.AVProVideo
	/// <summary>
	/// Found on the video screen in the assign callback; cleared in clear before the next media.
	/// </summary>
	public MediaPlayer active_media_player;
#endregion /* RenderHeads.Media.AVProVideo */

	/// <summary>
	/// Whether play recenters the view; read from the autoReset branding flag, default true.
	/// </summary>
	private bool require_reset = true;
	/// <summary>
	/// Horizontal-only head heading captured every frame, composed onto root_touch_object by
	/// reset_head_by_rotate_root.
	/// </summary>
	private Quaternion reset_head_rotation = Quaternion.identity;

	/// <summary>
	/// Set by add_link_to_first_media; in editor mode on_update feeds it the current time each
	/// frame.
	/// </summary>
	private ElsatorLink editor_link;
	private Dictionary<string,GameObject> canvas_instances = new Dictionary<string, GameObject>();

	public override void on_awake()
	{
		base.on_awake();
	}

	public override void on_start()
	{
		init_events();

		// Must be read before apply, because prepare_camera checks it during play.
		require_reset = ElsatorBranding.get_bool(ElsatorFeature.autoReset, true);

		active = this;
		base.on_start();

		// On devices that support the Cardboard QR code, stereo VR rendering follows dual_view.
		if (Core.get_instance().is_support_google_cardboard_qr_code())
		{
			if (Core.get_instance().dual_view)
			{
				VRSettings.enabled = true;
			}
			else
			{
				VRSettings.enabled = false;
			}
		}

		apply();
	}


	public override void on_target_frame_rate()
	{
		Application.targetFrameRate = 60;
	}

	public override void on_update()
	{
		if (ElsatorMedia.active_media != null)
		{
			ElsatorMedia.active_media.on_update(this);
		}

		if (Core.get_instance().is_editor_mode())
		{
			ElsatorBundle.on_update();
			if (editor_link != null)
			{
				editor_link.update(get_current_time());
			}
		}

		// The heading is refreshed before vision and zip updates, so a recenter always uses the
		// latest frame's head direction.
		update_reset_head();
		update_vision();
		update_zip();

		base.on_update();
	}

	public override void on_destroy()
	{
		base.on_destroy();
	}

	public void apply()
	{
		// clear must come first: play reuses screens only when they still match, and clear has
		// already destroyed them, so play always builds fresh ones.
		clear();
		play();

		// Runs after play so the "begin" question is tied to the media just loaded.
		question_check("begin");
		log_start();

		EventManager.get_instance().execute("scene_shown", new LoggingManager.LogData("scene_shown", ElsatorMedia.active_media));

		// In editor mode the QR object is shown while no media is active and destroyed once media
		// exists; after that it is null and never shown again.
		if (Core.get_instance().is_editor_mode())
		{
			Debug.Log("ElsatorMedia.active_media " + ElsatorMedia.active_media);
			if (ElsatorMedia.active_media == null)
			{
				if (this.qrcode_object != null)
				{
					this.qrcode_object.SetActive(true);
				}
			}
			else
			{
				if (this.qrcode_object != null)
				{
					Destroy(this.qrcode_object);
					this.qrcode_object = null;
				}
			}
		}
	}

	public void clear()
	{
		reset_current_time();
		ElsatorSceneLevel.get_active().destroy();
		Core.get_instance().reset_link_and_hotspot();
		Core.get_instance().init_hotspot();
		destroy_screens();
		AVProVideoManager.get_instance().clear();

		active_media_player = null;

		// Resetting root_touch_object to identity here keeps recentering from stacking across
		// scenes, since reset_head_by_rotate_root multiplies onto this rotation.
		root_touch_object.transform.localRotation = Quaternion.identity;
		ElravexTouchLookRoot elravex_touch_look_root = root_touch_object.GetComponent<ElravexTouchLookRoot>();
		elravex_touch_look_root.reset();

		root_object.transform.localRotation = Quaternion.identity;
		yaw_object.transform.localRotation = Quaternion.identity;
		pitch_object.transform.localRotation = Quaternion.identity;
		roll_object.transform.localRotation = Quaternion.identity;

		clear_canvas();
	}

	private void update_reset_head()
	{
		if (head_object != null)
		{
			reset_head_rotation = get_y_quaternion();
		}
	}

	/// <summary>
	/// Projects the head's forward onto the horizontal plane, e.g. looking 30° up toward +x gives
	/// forward (0.87, 0.5, 0), flattened to (0.87, 0, 0), a rotation of 90° about y.
	/// </summary>
	private Quaternion get_y_quaternion()
	{
		Vector3 forward = (head_object.transform.rotation * Vector3.forward);
		return Quaternion.LookRotation(new Vector3(forward.x, 0.0f, forward.z));
	}

	/// <summary>
	/// Takes the head rotation relative to root_touch_object so touch dragging does not count as
	/// gaze. pitch is forward.y scaled to ±90, so straight up gives 90 and 30° up gives 0.5 * 90 =
	/// 45. yaw is 90 minus the heading: facing +z gives 90, facing +x gives 0, facing −z gives −90.
	/// </summary>
	private void update_vision()
	{
		if (head_object == null)
		{
			return;
		}
		Quaternion rtr = root_touch_object.transform.localRotation;
		Quaternion r = head_object.transform.rotation;
		Quaternion q = Quaternion.Inverse(rtr) * r;

		Vector3 forward = (q * Vector3.forward);
		Quaternion y_q = Quaternion.LookRotation(new Vector3(forward.x, 0.0f, forward.z));

		float pitch = forward.y * 90.0f;
		float yaw = 90.0f - y_q.eulerAngles.y;

		VisionManager.get_instance().update(ElsatorMedia.active_media, pitch, yaw);
		LoggingManager.get_instance().update();
	}

	/// <summary>
	/// Composes the last captured horizontal heading onto root_touch_object's world rotation;
	/// nothing happens without a head object.
	/// </summary>
	private void reset_head_by_rotate_root()
	{
		if (head_object != null)
		{
			root_touch_object.transform.rotation *= reset_head_rotation;
		}
	}

	private void play()
	{
		// Screens must exist before assign, which puts the image or video onto them.
		prepare_screens();
		if (ElsatorMedia.active_media != null)
		{
			assign();

			ElsatorSceneLevel.get_active().apply(root_object, false);
			ElsatorMedia.active_media.init(root_object, false);
			ElsatorMedia.active_media.init_fill(root_touch_object);
			init_canvas();
		}
		// Runs even with no active media, so the view is still recentered.
		prepare_camera();
	}

	/// <summary>
	/// Vive, Daydream, Google VR and GearVR recenter by rotating the root; every other platform
	/// uses cardboard_reset.
	/// </summary>
	private void prepare_camera()
	{
		if (require_reset)
		{
			if (Core.get_instance().is_vive() || Core.get_instance().is_daydream() || Core.get_instance().is_googlevr())
			{
				reset_head_by_rotate_root();
			}
			else if (Core.get_instance().is_gearvr())
			{
				reset_head_by_rotate_root();
			}
			else
			{
				cardboard_reset();
			}
		}
	}

	/// <summary>
	/// Depth-first pre-order walk: the action runs on a parent before any of its children.
	/// </summary>
	private void apply_recursively(GameObject this_object, Action<GameObject> applyer)
	{
		applyer(this_object);
		foreach (Transform child in this_object.transform)  {
			apply_recursively(child.gameObject, applyer);
		}
	}

	/// <summary>
	/// Gives every renderer under both screens a black texture so nothing stale shows until assign
	/// supplies content. For stereoscopic media each object is moved to its eye's layer. With the
	/// dual shader and top-bottom media, Daydream and Vive get stereo materials (Vive images use
	/// the same one as Daydream); other platforms keep their existing material, which is still
	/// blackened.
	/// </summary>
	public void apply_black_screens()
	{
		//reset layers
		if (screen_left != null)
		{
			apply_recursively(screen_left, (GameObject go) => {
			if (ElsatorMedia.active_media.is_stereoscopic())
			{
				go.layer = VRUtils.left_eye_layer_id;
			}
			Renderer screen_renderer = go.GetComponent<Renderer>();
			if (screen_renderer != null)
			{
					if (Core.get_instance().use_shader_dual() && ElsatorMedia.active_media != null && ElsatorMedia.active_media.get_vr_type() == VRUtils.VRType.TopBottomSpherial)
					{
						if (Core.get_instance().is_daydream()) {
							screen_renderer.material = Resources.Load("Materials/VideoDemoStereoShader") as Material;
						}
						if (Core.get_instance().is_vive()) {
                            if (ElsatorMedia.active_media.element == "image") {
                                screen_renderer.material = Resources.Load("Materials/VideoDemoStereoShader") as Material;
                            }
                            else
                            {
                                screen_renderer.material = Resources.Load("Materials/ViveStereoShader") as Material;
                            }
                        }
					}
					else
					{
						screen_renderer.material = Resources.Load("Materials/unlit") as Material;
					}
					screen_renderer.material.mainTexture = Resources.Load("Textures/black") as Texture2D;
				}
			}
			);
		}

		if (screen_right != null)
		{
			apply_recursively(screen_right, (GameObject go) => {
			if (ElsatorMedia.active_media.is_stereoscopic())
			{
				go.layer = VRUtils.right_eye_layer_id;
			}
			Renderer screen_renderer = go.GetComponent<Renderer>();
			if (screen_renderer != null)
			{

					// The right screen uses a right-eye material on Daydream and the Vive shader
					// on Vive, whatever the element.
					if (Core.get_instance().use_shader_dual() && ElsatorMedia.active_media != null && ElsatorMedia.active_media.get_vr_type() == VRUtils.VRType.TopBottomSpherial)
					{
						if (Core.get_instance().is_daydream()) {
							screen_renderer.material = Resources.Load("Materials/RightEyeUnlit") as Material;
						}
						if (Core.get_instance().is_vive())
						{
							screen_renderer.material = Resources.Load("Materials/ViveStereoShader") as Material;
						}
					}
					else
					{
						screen_renderer.material = Resources.Load("Materials/unlit") as Material;
					}
					screen_renderer.material.mainTexture = Resources.Load("Textures/black") as Texture2D;
				}
			}
			);
		}
	}

	private void prepare_screens()
	{
		if (ElsatorMedia.active_media != null)
		{
			// Rebuilds when no screens exist yet, when the layout changed, or always on Vive.
			if (screen_left == null ||
				vr_type != ElsatorMedia.active_media.get_vr_type() ||
				Core.get_instance().is_vive())
			{
				destroy_screens();
				if (ElsatorMedia.active_media != null)
				{
					vr_type = ElsatorMedia.active_media.get_vr_type();
				}
				else
				{
					vr_type = VRUtils.VRType.Spherical;
				}
				GameObject left_screen_prefab, right_screen_prefab;
				left_screen_prefab = VRUtils.load_screen_object(vr_type, VRUtils.VREye.Left);
				right_screen_prefab = VRUtils.load_screen_object(vr_type, VRUtils.VREye.Right);

				screen_left = Instantiate(left_screen_prefab);
				// Applied right after Instantiate, so only this copy's mesh is shifted.
				offset_mesh(screen_left, ElsatorMedia.active_media.left_v_offset);
				screen_left.transform.parent = roll_object.transform;

				// Stereo media gets a second screen only when dual_view is on and the dual shader
				// is not used; otherwise screen_right stays null after destroy_screens.
				if (ElsatorMedia.active_media.is_stereoscopic())
				{
				    if(Core.get_instance().use_shader_dual()){
				        screen_right = null;
				    } else if(Core.get_instance().dual_view){
						screen_right = Instantiate(right_screen_prefab);
						Debug.Log("###ElsatorMedia.active_media.right_v_offset: " + ElsatorMedia.active_media.right_v_offset);
						offset_mesh(screen_right, ElsatorMedia.active_media.right_v_offset);
						screen_right.transform.parent = roll_object.transform;
					}
				}
				// Blackened before placement; the transforms are then set in world space after
				// parenting, so screens sit at the origin with no rotation and a uniform scale of
				// 6000.
				apply_black_screens();
				screen_left.transform.rotation = Quaternion.identity;
				screen_left.transform.position = Vector3.zero;

				screen_left.transform.localScale = new Vector3(6000.0f, 6000.0f, 6000.0f);

				if (screen_right != null)
				{
					screen_right.transform.rotation = Quaternion.identity;
					screen_right.transform.position = Vector3.zero;
					screen_right.transform.localScale = new Vector3(6000.0f, 6000.0f, 6000.0f);
				}
			}
		}
		// Applied on every play, even when screens are reused. Yaw and pitch are negated and pitch
		// turns about z, e.g. media yaw 30 sets yaw_object to −30° about y.
		if (ElsatorMedia.active_media != null)
		{
			yaw_object.transform.localRotation = Quaternion.Euler(0.0f, -ElsatorMedia.active_media.yaw, 0.0f);
			pitch_object.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -ElsatorMedia.active_media.pitch);
			roll_object.transform.localRotation = Quaternion.Euler(ElsatorMedia.active_media.roll, 0.0f, 0.0f);

			if (right_yaw != null)
			{
				right_yaw.transform.localRotation = Quaternion.Euler(0.0f, -ElsatorMedia.active_media.right_pitch, 0.0f);
				right_pitch.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -ElsatorMedia.active_media.right_yaw);
				right_roll.transform.localRotation = Quaternion.Euler(ElsatorMedia.active_media.right_roll, 0.0f, 0.0f);
			}
		}
	}

	/// <summary>
	/// Adds offset to every UV's v, e.g. offset 0.5 moves (0.2, 0.3) to (0.2, 0.8). Zero returns
	/// early and leaves the mesh untouched. Reading MeshFilter.mesh gives this object its own mesh
	/// instance, so the shared prefab mesh is not changed.
	/// </summary>
	private void offset_mesh(GameObject mesh_object, float offset)
	{
		if (offset == 0.0f)
		{
			return;
		}

		MeshFilter filter = mesh_object.GetComponent<MeshFilter>();

		Vector2[] uvs = filter.mesh.uv;
		for (var i = 0; i < uvs.Length; i++)
		{
			uvs[i] = new Vector2(uvs[i].x, uvs[i].y + offset);
		}
		filter.mesh.uv = uvs;
	}
	private void assign()
	{
		Debug.Log("cinema.assign()");
		// Images start the clock at once; videos start it inside the assign_video callback
		// instead.
		if (ElsatorMedia.active_media.element == "image")
		{
			start_current_time();
			if (!ElsatorMedia.active_media.is_cubic())
			{
				if (ElsatorMedia.active_media.file != null)
				{
					ElsatorMedia.active_media.file.assign_image(screen_left, false, null, ElsatorBranding.get_bool(ElsatorFeature.forceUnlit, false));
					if (screen_right != null)
					{
						ElsatorMedia.active_media.file.assign_image(screen_right, false, null, ElsatorBranding.get_bool(ElsatorFeature.forceUnlit, false));
					}
				}
			}
			else
			{
				// Cubic images match each child mesh by name to a rendition_id; children with no
				// match keep their black texture.
				apply_recursively(screen_left, (GameObject go) => {
					ElsatorFile rendition = ElsatorMedia.active_media.renditions.FirstOrDefault((r) => r.rendition_id == go.name);
					if (rendition != null)
					{
						rendition.assign_image(go, true, null, true);
					}
				}
				);
				if (screen_right != null)
				{
					apply_recursively(screen_right, (GameObject go) => {
					ElsatorFile rendition = ElsatorMedia.active_media.renditions.FirstOrDefault((r) => r.rendition_id == go.name);
					if (rendition != null)
					{
						rendition.assign_image(go, true, null, true);
                    }
				}
				);
				}
			}
            
		}
		else if (ElsatorMedia.active_media.element == "video")
		{
			// The callback hooks the loop handler on whichever player component the video object
			// carries, and gives the right screen the left screen's material so both show the same
			// video texture.
			ElsatorMedia.active_media.assign_video(this.screen_left, (GameObject go) => {
				MediaPlayerCtrl control = go.GetComponent<MediaPlayerCtrl>();
				if (control != null)
				{
					control.on_loop = this.on_loop;
				}
				this.active_media_player = go.GetComponent<MediaPlayer>();
				if (this.active_media_player != null)
				{
					this.active_media_player.on_loop = this.on_loop_avpro;
				}
				if (this.screen_right != null)
				{
					this.screen_right.GetComponent<Renderer>().material = go.GetComponent<Renderer>().material;
				}
				this.start_current_time();
			});
		}
	}

	private void destroy_screens()
	{
		if (screen_left != null)
		{
			Destroy(screen_left);
			screen_left = null;
		}
		if (screen_right != null)
		{
			Destroy(screen_right);
			screen_right = null;
		}
	}

	/// <summary>
	/// Handles a loop of the MediaPlayerCtrl player according to the media's transition: "videoend"
	/// stops and adds the auto link if there is a destination; "stop" stops and detaches this
	/// handler so no more loops arrive; anything else restarts logging and the clock and notifies
	/// the media.
	/// </summary>
	private void on_loop(MediaPlayerCtrl control)
	{
		if (ElsatorMedia.active_media.transition == "videoend")
		{
			control.Stop();
			if (ElsatorMedia.active_media.destination != null)
			{
				ElsatorMedia.active_media.add_auto_link();
			}
		}
		else if (ElsatorMedia.active_media.transition == "stop")
		{
			control.Stop();
			control.on_loop = null;
		}
		else
		{
			log_start();
			reset_current_time();
			ElsatorMedia.active_media.on_loop();
		}
    }

	/// <summary>
	/// Same transitions for the AVPro player, except that "videoend" detaches the handler, "stop"
	/// keeps it, and looping rewinds and replays the player explicitly.
	/// </summary>
	private void on_loop_avpro(MediaPlayer media_player)
	{
		if (ElsatorMedia.active_media.transition == "videoend")
		{
			media_player.Stop();
			media_player.on_loop = null;
			if (ElsatorMedia.active_media.destination != null)
			{
				ElsatorMedia.active_media.add_auto_link();
			}
		}
		else if (ElsatorMedia.active_media.transition == "stop")
		{
			media_player.Stop();
		}
		else
		{
			media_player.Rewind(false);
			media_player.Play();
			log_start();
			reset_current_time();
			ElsatorMedia.active_media.on_loop();
		}
    }

	/// <summary>
	/// Starts heatmap logging only with active media, the heatmap flag on, and not on Vive. GearVR
	/// logs from the OVR manager object only while it is active; other platforms log from
	/// cardboard_head and head_component.
	/// </summary>
	public void log_start()
	{
		if (ElsatorMedia.active_media == null) {
			return;
		}
		if (!ElsatorBranding.get_bool(ElsatorFeature.heatmap, false)) {
			Debug.Log("heatmap is disabled");
			return;
		}
		if (Core.get_instance().is_vive()) {
			return;
		}
		if (Core.get_instance().is_gearvr())
		{
			if (ovr_manager != null && ovr_manager.gameObject != null && ovr_manager.gameObject.activeSelf)
			{
				Log.logging_start(roll_object, ovr_manager.gameObject, null, ElsatorMedia.active_media);
			}
		}
		else
		{
			Log.logging_start(roll_object, cardboard_head, head_component, ElsatorMedia.active_media);
		}
	}

    public void on_qrcode_changed(string qrcode)
	{
        Debug.Log("on_qrcode_changed");
		// Needs exactly three colon-separated fields, e.g. "a:b:c" gives credentials a and b and
		// bundle c; other counts are ignored.
		if (qrcode != null && qrcode.Contains(":"))
		{
			List<string> codes = qrcode.Split(':').ToList<string>();
			if (codes.Count == 3)
			{
				if (this.qrcode_object != null)
				{
					this.qrcode_object.SetActive(false);
				}

				ApiManager.get_instance().set_credential(codes[0], codes[1]);
				ElsatorBundle.update_with_latest_online_bundle(codes[2]);
			}
		}
    }

	/// <summary>
	/// Places a link at ratios 75/50 to the first media under root_object and keeps it for the
	/// editor-mode per-frame update.
	/// </summary>
	public void add_link_to_first_media()
	{
		ElsatorLink link = new ElsatorLink();
		link.offset_x_ratio = 75;
		link.offset_y_ratio = 50;
		link.destination = ElsatorMedia.get_first();
		link.create(this.root_object);
		this.editor_link = link;
	}

	public void init_canvas()
	{
		if (ElsatorMedia.active_media == null) {
			return;
		}
		// With normal controls on, a non-VR device gets a screen-space control canvas and no
		// click-on-nothing handler; in VR, clicking nothing toggles a world-space control canvas.
		if (ElsatorMedia.active_media.element == "video" && ElsatorBranding.get_bool(ElsatorFeature.normalControl, false)) {
			if (!Core.get_instance().is_vr())
			{
				add_canvas("canvas_video_control");
				Core.get_instance().on_click_none_callback = null;
			}
			else
			{
				Core.get_instance().on_click_none_callback = toggle_canvas_video_control;
			}
		}
		// The progress canvas appears once extraction has started and update_zip removes it on
		// completion.
		if (VideoManager.get_instance().extract_zip_started)
		{
			add_canvas("canvas_progress", Core.get_instance().is_vr());
		}

		if (ElsatorMedia.active_media.template_level != null)
		{
			Debug.Log("ElsatorMedia.active_media.template_level =" + ElsatorMedia.active_media.template_level.canvas_name);
			add_canvas(ElsatorMedia.active_media.template_level.canvas_name, true);
		}
	}

	public void add_canvas(string canvas_name, bool worldspace = false)
	{
		// Removing first keeps one instance per name. A world-space canvas goes inside a parent
		// turned to the current horizontal head heading, 300 units ahead at half scale, so it
		// appears in front of the user; the parent is stored so removal destroys both.
		remove_canvas(canvas_name);
		GameObject canvas = Resources.Load("Prefabs/canvas/" + canvas_name) as GameObject;
		GameObject instance = Instantiate(canvas);
		if (worldspace)
		{
			Canvas canvas_obj = instance.GetComponent<Canvas>();
			canvas_obj.renderMode = RenderMode.WorldSpace;

			GameObject canvas_world = new GameObject(canvas_name + "_parent");
			instance.transform.SetParent(canvas_world.transform);
			instance.transform.localPosition = new Vector3(0.0f, 0.0f, 300.0f);
			instance.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			canvas_world.transform.rotation = this.get_y_quaternion();
			canvas_instances[canvas_name] = canvas_world;
		}
		else
		{
			canvas_instances[canvas_name] = instance;
		}
	}

	private void toggle_canvas_video_control()
	{
		if (!canvas_instances.ContainsKey("canvas_video_control"))
		{
			add_canvas("canvas_video_control", true);
		}
		else
		{
			remove_canvas("canvas_video_control");
		}
	}

	private void remove_canvas(string canvas_name)
	{
		if (canvas_instances.ContainsKey(canvas_name))
		{
			Destroy(canvas_instances[canvas_name]);
			canvas_instances.Remove(canvas_name);
		}
	}


	/// <summary>
	/// A new dictionary replaces the old one instead of removing entries inside the foreach, which
	/// would throw.
	/// </summary>
	public void clear_canvas()
	{
		foreach(KeyValuePair<string, GameObject> item in canvas_instances)
		{
			Destroy(item.Value);
		}
		canvas_instances = new Dictionary<string, GameObject>();
	}

	public void on_incident_occurred(object Data)
	{
		// disableDemo defaults to true, so the incident canvas appears only when branding sets it
		// false.
		if (ElsatorBranding.get_bool(ElsatorFeature.disableDemo, true)) {
			return;
		}
		add_canvas("canvas_incident", Core.get_instance().is_vr());
	}

	private void init_events()
	{
		EventManager.get_instance().add_callback("on_incident_occurred", (object d) => on_incident_occurred(d));
	}

	public void question_check(string timing)
	{
		// Any earlier question canvas goes first, so a timing with no question leaves none on
		// screen.
		remove_canvas("canvas_question");
		if (ElsatorMedia.active_media == null) {
			return;
		}
		ElsatorQuestion question = ElsatorMedia.active_media.get_next_question(timing);
		if (question != null)
		{
			Debug.Log("Question is NOT null");
			// The question is stored in ElsatorQuestion.active_question before its canvas is
			// created.
			ElsatorQuestion.active_question = question;
			add_canvas("canvas_question", Core.get_instance().is_vr());
		}
		else
		{
			Debug.Log("Question is null");
			ElsatorQuestion.active_question = null;
		}
	}
	private void update_zip()
    {
        VideoManager.get_instance().extract_zip_update();
        // Checked every frame; after completion remove_canvas simply finds nothing.
        if (VideoManager.get_instance().extract_zip_completed) {
			remove_canvas("canvas_progress");
        }
    }
}
