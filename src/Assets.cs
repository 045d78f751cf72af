/*
 * Loads the embedded asset bundle, registers the embedded sound bank with SoundAPI, and builds
 * three skin icons, each from four colors. Only the bundle load is guarded, so calling
 * PopulateAssets again adds the sound bank again and rebuilds the icons. Sounds holds fixed event
 * IDs for playing sounds from that bank.
 */
using R2API;
using System.Reflection;
using UnityEngine;

namespace Rahkshi
{
    public static class Assets
    {

        //AssetBundle
        public static AssetBundle MainAssetBundle;

        //SkinIcons
        internal static Sprite portraitSkinDefault;
        internal static Sprite portraitSkin01;
        internal static Sprite portraitSkin02;


        public static void PopulateAssets()
        {

            //Initialize AssetBundles
            if (MainAssetBundle == null)
            {
                // Embedded resource names carry the default namespace, hence the "Rahkshi."
                // prefix.
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rahkshi.rahkshiassets"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                }
            }

            //With this system, it shouldn't even need to be available as a plugin reference or included with the release package
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rahkshi.Rahkshi.bnk"))
            {
                // The byte array is sized to the whole stream length, so the complete bank is
                // passed to SoundAPI in one piece.
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                SoundAPI.SoundBanks.Add(bytes);
            }

            // The three icons share the same second and third colors and differ only in the first
            // and fourth.
            portraitSkinDefault = LoadoutAPI.CreateSkinIcon(new Color(1f, 0.61961f, 0f), new Color(0.58039f, 0.58039f, 0.58039f), new Color(0.12549f, 0.12549f, 0.12549f), new Color(0.73725f, 0f, 0f));
            portraitSkin01 = LoadoutAPI.CreateSkinIcon(new Color(0f, 0.57255f, 0.73725f), new Color(0.58039f, 0.58039f, 0.58039f), new Color(0.12549f, 0.12549f, 0.12549f), new Color(0.73725f, 0.7098f, 0f));
            portraitSkin02 = LoadoutAPI.CreateSkinIcon(new Color(0.36471f, 0.89804f, 0.32549f), new Color(0.58039f, 0.58039f, 0.58039f), new Color(0.12549f, 0.12549f, 0.12549f), new Color(0.07451f, 0.73725f, 0f));
        }
    }

    /// <summary>
    /// Each ID is used as a sound event number and has to match an event in the bank loaded above.
    /// </summary>
    public static class Sounds
    {
        public static readonly uint Play_Rahkshi_Eradicate_Fire = 982221462u;
        public static readonly uint Play_Rahkshi_Eradicate_Fire_Loop = 1698940671u;
        public static readonly uint Play_Rahkshi_Eradicate_Fire_2 = 597727989u;
        public static readonly uint Play_Rahkshi_Sunder_Fire = 1195908855u;
        public static readonly uint Play_Rahkshi_Sunder_Fire_2 = 943977228u;
        public static readonly uint Play_Rahkshi_Screech = 1334551514u;
        public static readonly uint Play_Rahkshi_Eradicate_Charge = 2885611146u;
        public static readonly uint Play_Rahkshi_Reinvigorate = 3119498898u;
        public static readonly uint Play_Rahkshi_Interject = 3442120545u;
    }
}
