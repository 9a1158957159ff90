using System.Collections.Generic;
using SyvoNo.Triglav;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Triglav.Player
{
    /// <summary>
    /// The layers the code names (LayerMask.NameToLayer) and the tags it compares.
    /// </summary>
    public static class Layers
    {
        public const int Default = 0;
        public const int UI = 5;
        public const int Player = 8;
        public const int Character = 9;
        public const int TreasuryBox = 10;
        public const int Wall = 11;
        public const int DynamicWall = 12;

        public static void register()
        {
            Engine.RegisterLayer(Player, "Player");
            Engine.RegisterLayer(Character, "Character");
            Engine.RegisterLayer(TreasuryBox, "TreasuryBox");
            Engine.RegisterLayer(Wall, "Wall");
            Engine.RegisterLayer(DynamicWall, "DynamicWall");
        }
    }

    /// <summary>
    /// The prefabs: those the code loads by path (Engine.RegisterResource) and those the scenes
    /// reference in their fields. Each is built once, as an asset (no scene, no messages).
    /// </summary>
    public static class Prefabs
    {
        static readonly Dictionary<string, GameObject> s_Assets = new Dictionary<string, GameObject>();

        /// <summary>
        /// The one audio mixer asset, whose MasterVolume, BGMVolume and SEVolume the options set,
        /// and its groups that the BGM and the sounds play through.
        /// </summary>
        public static AudioMixer mixer;
        public static AudioMixerGroup bgmGroup, seGroup;

        /// <summary>The asset of that name, built on first use.</summary>
        public static GameObject get(string name, System.Func<GameObject> build)
        {
            GameObject asset;
            if (!s_Assets.TryGetValue(name, out asset) || asset == null)
            {
                asset = Engine.CreateAsset(build);
                s_Assets[name] = asset;
            }
            return asset;
        }

        /// <summary>Registers every path the game loads with Resources.Load/LoadAsync.</summary>
        public static void register()
        {
            s_Assets.Clear();
            mixer = new AudioMixer("Mixer");
            bgmGroup = new AudioMixerGroup(mixer, "BGM");
            seGroup = new AudioMixerGroup(mixer, "SE");
            foreach (Universe.PlayerClass cls in new[] { Universe.PlayerClass.Sword, Universe.PlayerClass.Axe, Universe.PlayerClass.Dagger })
            {
                Universe.PlayerClass c = cls;
                Engine.RegisterResource(Universe.playerPrefabName(c), () => player(c));
            }
            // CommonHelper's one-shot sound prefabs.
            Engine.RegisterResource("AudioSE", () => get("AudioSE", () => audioOneShot("AudioSE")));
            Engine.RegisterResource("AudioUI", () => get("AudioUI", () => audioOneShot("AudioUI")));
            // ItemController loads "Items/Effects/" + effectPrefabName for the items that name one.
            foreach (string effect in effectNames())
            {
                string e = effect;
                Engine.RegisterResource("Items/Effects/" + e, () => get("Effect " + e, () => itemEffect(e)));
            }
            Engine.RegisterResource("Prefabs/TreasuryBox", () => treasuryBox());
        }

        static IEnumerable<string> effectNames()
        {
            HashSet<string> names = new HashSet<string>();
            foreach (ItemStatsDataSetClassSet set in ItemLiblary.instance.items.Values)
            {
                foreach (ItemStatsDataSet stats in new[] { set.common, set.sword, set.axe, set.dagger })
                {
                    if (stats != null && !string.IsNullOrEmpty(stats.effectPrefabName)) names.Add(stats.effectPrefabName);
                }
            }
            return names;
        }

        static string className(Universe.PlayerClass cls)
        {
            return cls == Universe.PlayerClass.Axe ? "AxeMaster" : cls == Universe.PlayerClass.Dagger ? "DaggerMaster" : "SwordMaster";
        }

        #region player

        /// <summary>
        /// The player prefab of a class: tagged Player on the Player layer, a trigger box that the
        /// animation resizes to its sprite, PlayerController and CharacterAnimationController.
        /// </summary>
        public static GameObject player(Universe.PlayerClass cls)
        {
            string name = className(cls);
            return get(name, () =>
            {
                GameObject go = new GameObject(name);
                go.tag = "Player";
                go.layer = Layers.Player;
                go.AddComponent<PlayerController>().playerClass = cls;
                go.AddComponent<BoxCollider2D>().isTrigger = true;
                CharacterAnimationController anim = go.AddComponent<CharacterAnimationController>();
                GameObject idle = spriteAnimation(name + "_Idle", 2, 24f, null);
                GameObject move = spriteAnimation(name + "_Move", 4, 8f, null);
                GameObject attack = spriteAnimation(name + "_Attack", 4, 18f, new[] { 2 });
                anim.idleUp = anim.idleRight = anim.idleDown = anim.idleLeft = idle;
                anim.moveUp = anim.moveRight = anim.moveDown = anim.moveLeft = move;
                anim.attackUp = anim.attackRight = anim.attackDown = anim.attackLeft = attack;
                return go;
            });
        }

        /// <summary>A row of blank frames played by SpriteAnimation on a SpriteRenderer.</summary>
        public static GameObject spriteAnimation(string name, int frameCount, float totalTime, int[] keyFrames)
        {
            return get(name, () =>
            {
                GameObject go = new GameObject(name);
                Sprite[] frames = new Sprite[frameCount];
                for (int i = 0; i < frameCount; i++) frames[i] = Kit.Sprite(name + "_" + i, 24f, 32f);
                go.AddComponent<SpriteRenderer>().sprite = frames[0];
                SpriteAnimation sa = go.AddComponent<SpriteAnimation>();
                sa.frames = frames;
                sa.keyFrames = keyFrames ?? new int[0];
                sa.totalTime = totalTime;
                return go;
            });
        }

        /// <summary>The picture of a class shown in the character panel (no controller on it).</summary>
        public static GameObject preview(Universe.PlayerClass cls)
        {
            string name = className(cls) + "Preview";
            return get(name, () =>
            {
                GameObject go = new GameObject(name, typeof(RectTransform));
                go.AddComponent<Image>().sprite = Kit.Sprite(name, 96f, 128f);
                return go;
            });
        }

        #endregion

        #region audio and effects

        /// <summary>
        /// A one-shot sound: an AudioSource that does not play on its own, removed once it has
        /// played (the game's AutoDestroyByNotPlayingAudio).
        /// </summary>
        static GameObject audioOneShot(string name)
        {
            GameObject go = new GameObject(name);
            AudioSource source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = seGroup;
            go.AddComponent<AutoDestroyByNotPlayingAudio>();
            return go;
        }

        /// <summary>An item effect: particles under the player, removed when the item ends.</summary>
        static GameObject itemEffect(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<ItemEffectController>();
            GameObject particles = new GameObject("Particles");
            particles.transform.SetParent(go.transform, false);
            ParticleSystem ps = particles.AddComponent<ParticleSystem>();
            ps.duration = 0.5f;
            particles.AddComponent<ItemParticleSystemController>();
            return go;
        }

        #endregion

        #region floor prefabs

        /// <summary>
        /// The treasure box TreasuryBoxController.doInstantiate loads: a touchable box on the
        /// TreasuryBox layer whose touch opens it.
        /// </summary>
        public static GameObject treasuryBox()
        {
            return get("TreasuryBox", () =>
            {
                GameObject go = new GameObject("TreasuryBox");
                go.layer = Layers.TreasuryBox;
                go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite("TreasuryBox", 28f, 24f);
                BoxCollider2D box = go.AddComponent<BoxCollider2D>();
                box.size = new Vector2(28f, 24f);
                box.isTrigger = true;
                TreasuryBoxController tb = go.AddComponent<TreasuryBoxController>();
                tb.emptySprite = Kit.Sprite("TreasuryBoxEmpty", 28f, 24f);
                Kit.Receiver(go, tb.doOpen);
                return go;
            });
        }

        /// <summary>A prop with only a sprite (decorations the setters place).</summary>
        public static GameObject prop(string name, float w = 24f, float h = 24f)
        {
            return get(name, () =>
            {
                GameObject go = new GameObject(name);
                go.AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name, w, h);
                return go;
            });
        }

        /// <summary>A disk of the magic square, named "Disk" + number as the square looks it up.</summary>
        public static GameObject disk(int number)
        {
            return prop("Disk" + number, 20f, 20f);
        }

        /// <summary>The finger ItemFocusBlinkController puts over a slot.</summary>
        public static GameObject focusFinger()
        {
            return get("FocusFinger", () =>
            {
                GameObject go = new GameObject("FocusFinger", typeof(RectTransform));
                go.AddComponent<Image>().sprite = Kit.Sprite("FocusFinger", 64f, 64f);
                return go;
            });
        }

        #endregion
    }
}
