// The player rig of levels 1 and 2: the object tagged "Player" with its movement, statistics, camera and
// input handlers.
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Crafting.UI;
using Prinelix.UI;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the player at runtime in three parts and returns the root player object. Build first
    /// makes the tagged player with its controller, audio, movement and statistics. It then makes a
    /// separate camera rig whose main camera is handed to Interaction, and last the body under the
    /// player, whose left hand carries the watch. Interaction builds the inventory menu before the
    /// input object, so both exist by the time that object is activated. Each object is switched on
    /// with SetActive(true) only after all of its components and wiring are in place, and the
    /// helpers at the end each make one named child carrying a single component.
    /// </summary>
    public static class PlayerRig
    {
        public static GameObject Build()
        {
            GameObject go = Scene.Create("Player");
            go.tag = "Player";
            go.layer = Layers.PLAYER;
            // With the controller's center left at its default origin, the 1.8 height spans from
            // 0.9 below to 0.9 above the root, so the camera point set below at 0.7 sits 1.6 above
            // the bottom of the capsule.
            go.AddComponent<CharacterController>().height = 1.8f;
            go.AddComponent<AudioSource>();
            // One empty array is shared by every clip field below, so none of these sound events
            // has a clip to choose from.
            AudioClip[] none = new AudioClip[0];
            // Drowning, running and the heartbeat each get their own child with its own
            // AudioSource, so they can sound alongside the root source added above.
            Scene.Add<PlayerAudioManager>(go, "sourceDrowning", Scene.Child(go, "Drowning").AddComponent<AudioSource>(),
                "sourceRunning", Scene.Child(go, "Running").AddComponent<AudioSource>(), "sourceHeartBeat", Scene.Child(go, "HeartBeat").AddComponent<AudioSource>(),
                "jump", none, "land", none, "coughingClip", none, "vomit", none, "AirGasp_Quick", none, "AirGasp_Light", none,
                "AirGasp_Med", none, "AirGasp_Heavy", none, "takeDamage", none, "takeDamageUnderwater", none, "Loot_Reward", none);
            // This transform is handed to CameraMovement further down as _playerCameraPosition,
            // tying the separate camera rig to the player.
            Transform cameraPosition = Scene.Child(go, "CameraPosition").transform;
            cameraPosition.localPosition = new Vector3(0f, 0.7f, 0f);
            Scene.Add<PlayerMovement>(go, "fallWindAudioSource", Scene.Child(go, "FallWind").AddComponent<AudioSource>());
            GameObject hud = Scene.Child(go, "Overlays");
            // The statistics take particle systems, the wrist transform, three overlay images made
            // under the Overlays child and three decal objects, all built by the helpers at the
            // end of this class.
            Scene.Add<PlayerStatistics>(go,
                "_bleedingParticles", Particles(go, "Bleeding"), "_bleedingUnderWaterParticles", Particles(go, "BleedingUnderWater"),
                "_vomitParticles", Particles(go, "Vomit"), "_breathParticles", Particles(go, "Breath"),
                "_brokenWristBone", Scene.Child(go, "Wrist").transform,
                "drowningTexture", Widgets.Image(hud, "Drowning"), "damageTexture", Widgets.Image(hud, "Damage"),
                "poisonTexture", Widgets.Image(hud, "Poison"),
                "bleedingDecal", Decal(go, "BleedingDecal"), "poisonDecal", Decal(go, "PoisonDecal"), "armBandage", Decal(go, "ArmBandage"));
            go.AddComponent<PlayerDevmode>();
            // Activated only after every component and its wiring are present.
            go.SetActive(true);

            // The camera rig follows the camera position; the main camera looks with the mouse.
            GameObject rig = Scene.Create("CameraRig");
            // The hierarchy is CameraRig with two children, CameraRotation and CameraGroup, and
            // MainCamera under the group.
            GameObject rotation = Scene.Child(rig, "CameraRotation");
            GameObject group = Scene.Child(rig, "CameraGroup");
            GameObject look = Scene.Child(group, "MainCamera");
            look.tag = "MainCamera";
            look.AddComponent<MouseLook>();
            // Cameras is given the Camera added to this same object inside the argument list, so
            // that component exists before it is wired.
            Scene.Add<Cameras>(look, "_mainCamera", look.AddComponent<Camera>());
            look.AddComponent<AudioListener>();
            Scene.Add<Prinelix.PostEffects.EagleVision>(look, "_material", new Material(Shader.Find("Prinelix/EagleVision")));
            group.AddComponent<Animation>();
            // Needs the player's CharacterController from the start of Build and the MouseLook
            // added above, so it must come after both.
            Scene.Add<CameraAnimations>(group, "_controller", go.GetComponent<CharacterController>(), "Mouselook", look.GetComponent<MouseLook>());
            GameObject torch = Scene.Child(rig, "Torch");
            Light torchLight = torch.AddComponent<Light>();
            // The torch light starts switched off; PlayerTorch gets it together with the main
            // camera's transform as its target.
            torchLight.enabled = false;
            Scene.Add<PlayerTorch>(torch, "_light", torchLight, "_targetTransform", look.transform);
            Scene.Add<CameraMovement>(rig, "cameraGroup", group.transform, "_cameraRotation", rotation.transform,
                "_playerCameraPosition", cameraPosition);
            rig.SetActive(true);

            // The main camera is passed so that the holding container for held items can be made
            // under it.
            Interaction(go, look);

            // The body with its animator and IK, under the player.
            GameObject body = Scene.Create("PlayerCharacter", go.transform);
            // The body's own transform goes into both position fields; the four limbs get separate
            // LimbIK components, the neck a LookAtIK and aiming an AimIK, all on the body object.
            Scene.Add<Player_Character>(body, "_animatorController", body.AddComponent<Animator>(),
                "_leftHand", Scene.Child(body, "LeftHand").transform,
                "_playerCharacterPosition", body.transform, "_currentCharacterPosition", body.transform,
                "Left_Arm", body.AddComponent<LimbIK>(), "Right_Arm", body.AddComponent<LimbIK>(),
                "Left_Leg", body.AddComponent<LimbIK>(), "Right_Leg", body.AddComponent<LimbIK>(),
                "Neck", body.AddComponent<LookAtIK>(), "_aimIK", body.AddComponent<AimIK>(),
                "_aimTarget", Scene.Child(body, "AimTarget").transform, "_aimTargetTransform", Scene.Child(body, "AimTargetTransform").transform,
                "watchTargetParent", Scene.Child(body, "WatchTarget").transform);
            // Reads the left hand back out of Player_Character so the watch is parented to the
            // LeftHand child created above; this must follow the Scene.Add that set that field.
            Watch(Scene.Get<Transform>(body.GetComponent<Player_Character>(), "_leftHand").gameObject);
            body.SetActive(true);
            return go;
        }

        // The interaction stack on one object: the InputController polls the handlers; Holder keeps the held item and
        // the inventory, whose menu is the HUD's.
        static void Interaction(GameObject player, GameObject look)
        {
            // The inventory menu is created first, on its own object, ahead of the PlayerInput
            // object that the inventory and its handlers live on.
            InventoryHud();
            GameObject go = Scene.Create("PlayerInput");
            GameObject stored = Scene.Child(go, "InventoryContainer", false);
            // Scene.Add returns the component, so this inventory can be passed to Holder as its
            // storage further down.
            Inventory inventory = Scene.Add<Inventory>(go, "_inventoryContainer", stored.transform);
            // The look ray passes through the player and the connectors, which lie over the neighbouring pieces.
            Scene.Add<Raycaster>(go, "_raycastingMask", (LayerMask)(~(1 << Layers.PLAYER | 1 << Layers.IGNORE_RAYCAST | 1 << Layers.CONNECTOR_FOUNDATION | 1 << Layers.CONNECTOR_PANEL)));
            go.AddComponent<Selecter>();
            Interacter interacter = go.AddComponent<Interacter>();
            // Each action handler gets a GameAction whose callback is its own method, here
            // DoInteraction on this Interacter.
            Scene.Wire(interacter, "_action", Action("use", interacter.DoInteraction));
            // Made under the main camera rather than the input object, so held items and their
            // proxies follow the view.
            GameObject holding = Scene.Child(look, "HoldingContainer");
            // The paddle and hand drill are shown through proxy objects keyed by item type; only
            // the drill proxy gets an Animation.
            var paddle = new EventItemProxies.ItemProxy { Type = InteractiveObjectType.TOOLS_PADDLE, Proxy = Scene.Child(holding, "Paddle", false) };
            var drill = new EventItemProxies.ItemProxy { Type = InteractiveObjectType.TOOLS_HAND_DRILL, Proxy = Scene.Child(holding, "HandDrill", false) };
            drill.Proxy.AddComponent<Animation>();
            // EventItemProxies is added inside the argument list, so it already exists when Holder
            // receives it.
            Scene.Add<Holder>(go, "_holdingContainer", holding.transform, "_storage", inventory,
                "_proxies", Scene.Add<EventItemProxies>(go, "_proxies", new[] { paddle, drill }));
            go.AddComponent<User>();
            GameObject joint = Scene.Child(go, "DraggingJoint");
            // Made kinematic so physics forces never move this anchor body, while the SpringJoint
            // added on it next goes to Dragger.
            joint.AddComponent<Rigidbody>().isKinematic = true;
            // Unlike the look ray, this mask has the single INTERACTIVE_OBJECTS bit set, so only
            // that layer is included.
            Scene.Add<Dragger>(go, "_draggingJoint", joint.AddComponent<SpringJoint>(), "_draggingLayerMask", (LayerMask)(1 << Layers.INTERACTIVE_OBJECTS));
            go.AddComponent<InventoryHotkeys>();
            FireLighter lighter = go.AddComponent<FireLighter>();
            Scene.Wire(lighter, "_action", Action("light", lighter.DoFireLighting));
            Skinner skinner = go.AddComponent<Skinner>();
            // Blood is parented to the input object, and both clip arrays are empty, so success
            // and failure have no sounds to pick from.
            Scene.Wire(skinner, "_action", Action("skin", skinner.DoSkinning), "_bloodParent", go.transform,
                "_successAudioClips", new AudioClip[0], "_failureAudioClips", new AudioClip[0]);
            go.AddComponent<Pouch>();
            go.AddComponent<Animater>();
            // Added after every handler it polls, all on this same object, and just before the
            // object is activated.
            go.AddComponent<InputController>();
            go.SetActive(true);
        }

        /// <summary>
        /// Every action carries the same "Hold" prompt; for example Action("light",
        /// lighter.DoFireLighting) pairs Hold with light and makes a fresh GameActionEvent whose
        /// only listener is DoFireLighting, so no two actions share a callback event.
        /// </summary>
        static GameAction Action(string description, UnityEngine.Events.UnityAction<IBase> callback)
        {
            var action = new GameAction { ActionRequiredDescription = "Hold", ActionDescription = description, Callback = new GameActionEvent() };
            action.Callback.AddListener(callback);
            return action;
        }

        // The inventory menu: 15 slots, each with its buttons, icon, count and health bar, and the tooltip.
        static void InventoryHud()
        {
            GameObject go = Scene.Create("InventoryHUD");
            // The panel starts hidden, as does the tooltip below.
            GameObject panel = Widgets.Panel(go, "InventoryPanel", active: false);
            var slots = new System.Collections.Generic.List<InventorySlotView>();
            // Slots are numbered 0 to 14 in creation order, and the list handed to InventoryView
            // keeps that order; slot 3, for example, is InventorySlot3 with a button named
            // InventorySlot3Button.
            for (int i = 0; i < 15; i++)
            {
                GameObject slot = Widgets.Panel(panel, "InventorySlot" + i);
                // Each slot has an unlabelled main button, left and right navigation buttons
                // labelled with arrows, a quantity text, an icon image and a Slider wrapped in a
                // SliderViewAdapter for the health bar.
                slots.Add(Scene.Add<InventorySlotView>(slot,
                    "QuantityLabel", Widgets.TextAdapter(slot, "Quantity"),
                    "Button", Widgets.ButtonPresenter<ButtonViewPresenter>(slot, "InventorySlot" + i + "Button", ""),
                    "NavigateLeftButton", Widgets.ButtonPresenter<ButtonViewPresenter>(slot, "NavigateLeft", "<"),
                    "NavigateRightButton", Widgets.ButtonPresenter<ButtonViewPresenter>(slot, "NavigateRight", ">"),
                    "Icon", Widgets.Image(slot, "Icon").gameObject.AddComponent<ImageViewAdapter>(),
                    "HealthBar", Scene.Child(slot, "HealthBar").AddComponent<Slider>().gameObject.AddComponent<SliderViewAdapter>()));
            }
            Scene.Add<InventoryView>(go, "_inventoryPanelGameObject", panel, "InventorySlotViews", slots);
            GameObject tooltip = Widgets.Panel(go, "Tooltip", active: false);
            Scene.Add<InventoryTooltipView>(go, "_tooltipPanelGameObject", tooltip,
                "NameLabel", Widgets.TextAdapter(tooltip, "Name"), "DescriptionLabel", Widgets.TextAdapter(tooltip, "Description"),
                "PropertiesLabel", Widgets.TextAdapter(tooltip, "Properties"), "ClassificationLabel", Widgets.TextAdapter(tooltip, "Classification"),
                "ClassificationImage", Widgets.Image(tooltip, "ClassificationImage").gameObject.AddComponent<ImageViewAdapter>(),
                "ClassificationColors", new System.Collections.Generic.Dictionary<InteractiveObjectClassification, Color>());
            // Added last, after the inventory view and tooltip view on the same object.
            go.AddComponent<InventoryPresenter>();
            go.SetActive(true);
        }

        // The wrist watch: its camera and screen, the two faces (time, date, days, temperature and the weather icon, a blank
        // placeholder by name; the four vitals bars).
        static void Watch(GameObject hand)
        {
            // The watch hangs under the hand object passed in, so it moves with the character's
            // left hand.
            GameObject go = Scene.Child(hand, "Watch");
            go.AddComponent<AudioSource>();
            GameObject face1 = Scene.Child(go, "WatchMode1");
            GameObject face2 = Scene.Child(go, "WatchMode2");
            Camera camera = Scene.Child(go, "WatchCamera").AddComponent<Camera>();
            camera.enabled = false;
            // Face one carries the clock, date, temperature, day count and weather image, and face
            // two the four vitals sliders; Resources.Load returns null for a sprite path it cannot
            // find, leaving that field empty.
            Scene.Add<PlayerWatch>(go, "_watchCamera", camera, "_watchMode1", face1, "_watchMode2", face2,
                "_watchScreenRenderer", Decal(go, "Screen").GetComponent<Renderer>(), "_watchRenderer", Decal(go, "Body").GetComponent<Renderer>(),
                "_light", go.AddComponent<Light>(),
                "_healthBar", Bar(face2, "HealthBar"), "_hungerBar", Bar(face2, "HungerBar"), "_waterBar", Bar(face2, "WaterBar"), "_sleepBar", Bar(face2, "SleepBar"),
                "_weatherIndicatorImage", Widgets.Image(face1, "Weather"), "_daySprite", Resources.Load<Sprite>("Icons/Watch_Day"),
                "_nightSprite", Resources.Load<Sprite>("Icons/Watch_Night"), "_weatherSprite", Resources.Load<Sprite>("Icons/Watch_Weather"),
                "_clockText", Widgets.Text(face1, "WatchClock"), "_dateText", Widgets.Text(face1, "WatchDate"),
                "_temperatureText", Widgets.Text(face1, "WatchTemperature"), "_daysText", Widgets.Text(face1, "WatchDays"));
        }

        static Slider Bar(GameObject parent, string name)
        {
            return Scene.Child(parent, name).AddComponent<Slider>();
        }

        static GameObject Decal(GameObject parent, string name)
        {
            // Each decal gets its own new Material from the Decal shader on a MeshRenderer;
            // callers that need the Renderer fetch it back with GetComponent.
            GameObject go = Scene.Child(parent, name);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Decal"));
            return go;
        }

        static ParticleSystem Particles(GameObject parent, string name)
        {
            return Scene.Child(parent, name).AddComponent<ParticleSystem>();
        }
    }
}
