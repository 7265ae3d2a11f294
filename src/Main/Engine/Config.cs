/*
 * Keeps the player's settings: it reads them from an XML file at ConfigFilePath and writes them
 * back there. Subclasses supply the paths, theme, resolution and starting values through
 * SetDefaults, which Init runs before reading so that any element missing from the file keeps its
 * default. After reading, Init resets indices that are too large to 0, and Save writes each
 * setting as a child of one config element under the names Init reads.
 */
using Greed;
using Greed.GUI;
using System;
using System.IO;
using System.Xml;

namespace Main.Engine
{
    public abstract class Config
    {
        public abstract string LogFilePath { get; }
        public abstract string ConfigFilePath { get; }
        public abstract Theme GameTheme { get; }
        public abstract int ResolutionX { get; }
        public abstract int ResolutionY { get; }

        /// <summary>
        /// UiScaleIndex picks an entry here; index 2, for example, gives 1.5, which MainGame
        /// multiplies into drawn text scale and sprite sizes.
        /// </summary>
        protected float[] UIScaleValues = new[] { 1, 1.25f, 1.5f, 2, 2.5f};
        /// <summary>
        /// AnimationSpeedIndex picks an entry here, so index 3 yields 0.
        /// </summary>
        protected double[] AnimationSpeedValues = new[] { 1, 0.5, 0.25, 0 };
        public bool WatchedTutorial { get; set; }
        public string Language { get; set; }
        /// <summary>
        /// Reads the table directly, so the index has to lie within 0 to 4; Init sets larger values
        /// back to 0.
        /// </summary>
        public float UiScale => UIScaleValues[UiScaleIndex];
        public int UiScaleIndex { get; set; }
        public double AnimationSpeed => AnimationSpeedValues[AnimationSpeedIndex];
        public int AnimationSpeedIndex { get; set; }
        public int PreferredAIDifficulty { get; set; }
        public int PreferredDeck { get; set; }
        public uint CustomDeck { get; set; }

        public void Init()
        {
            SetDefaults();
            // Forced false after the defaults, so only a "tutorial" element in the file can make
            // it true.
            WatchedTutorial = false;
            try
            {
                if (File.Exists(ConfigFilePath))
                {
                    using (var fileStream = File.Open(ConfigFilePath, FileMode.Open))
                    {
                        using (var reader = XmlReader.Create(fileStream))
                        {
                            while (reader.Read())
                                if (reader.NodeType == XmlNodeType.Element)
                                    switch (reader.LocalName)
                                    {
                                        case "uiScale":
                                            // Read steps onto the element's text node, whose Value
                                            // is the setting. With no text, the next node's Value
                                            // is empty, so the parse throws, the catch below takes
                                            // it, and later elements in the file are not read.
                                            reader.Read();
                                            UiScaleIndex = int.Parse(reader.Value);
                                            break;
                                        case "animSpeed":
                                            reader.Read();
                                            AnimationSpeedIndex = int.Parse(reader.Value);
                                            break;
                                        case "difficulty":
                                            reader.Read();
                                            PreferredAIDifficulty = int.Parse(reader.Value);
                                            break;
                                        case "deck":
                                            reader.Read();
                                            PreferredDeck = int.Parse(reader.Value);
                                            break;
                                        case "customDeck":
                                            reader.Read();
                                            CustomDeck = uint.Parse(reader.Value);
                                            break;
                                        case "tutorial":
                                            reader.Read();
                                            WatchedTutorial = bool.Parse(reader.Value);
                                            break;
                                        case "language":
                                            reader.Read();
                                            Language = reader.Value;
                                            break;
                                    }
                        }
                    }
                }
                else
                {
                    // On first run the folder is created, and Save writes the current defaults so
                    // the file exists next time.
                    new FileInfo(ConfigFilePath).Directory.Create();
                    Save();
                }
            }
            catch (Exception e)
            {
                // Failures are logged, and Init carries on with whatever was read before the
                // error.
                Logger.LogError(e.Message);
                Logger.LogError(e.StackTrace);
            }
            // Runs after reading and before the PreferredDeck check below, which reads
            // DeckArchetypes.DeckValues.
            DeckArchetypes.InitArchetypes();

            // Stored values that are too large fall back to 0; for example, an animSpeed of 7
            // against 4 entries becomes 0.
            if (PreferredAIDifficulty >= GameAI.AI_TYPES)
                PreferredAIDifficulty = 0;
            if (AnimationSpeedIndex >= AnimationSpeedValues.Length)
                AnimationSpeedIndex = 0;
            if (UiScaleIndex >= UIScaleValues.Length)
                UiScaleIndex = 0;
            if (PreferredDeck >= DeckArchetypes.DeckValues.Length)
                PreferredDeck = 0;
        }

        public void Save()
        {
            try
            {
                // File.OpenWrite does not truncate an existing file, so deleting it first keeps
                // bytes of a longer old file from trailing the new XML.
                File.Delete(ConfigFilePath);
                using (var fileStream = File.OpenWrite(ConfigFilePath))
                {
                    using (var writer = XmlWriter.Create(fileStream))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("config");
                        if (Language != null)
                            writer.WriteElementString("language", Language);
                        writer.WriteElementString("uiScale", UiScaleIndex.ToString());
                        writer.WriteElementString("animSpeed", AnimationSpeedIndex.ToString());
                        writer.WriteElementString("difficulty", PreferredAIDifficulty.ToString());
                        writer.WriteElementString("deck", PreferredDeck.ToString());
                        writer.WriteElementString("customDeck", CustomDeck.ToString());
                        // bool.ToString gives "True" or "False", which bool.Parse in Init reads
                        // back.
                        writer.WriteElementString("tutorial", WatchedTutorial.ToString());
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                        writer.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so callers such as UnloadContent carry on.
                Logger.LogError(e.Message);
                Logger.LogError(e.StackTrace);
            }
        }

        /// <summary>
        /// Called first in Init to give each setting its starting value before the file is read.
        /// </summary>
        protected abstract void SetDefaults();
    }
}
