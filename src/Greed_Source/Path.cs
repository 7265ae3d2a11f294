using System.IO;

namespace Greed_Source
{
    /// <summary>
    /// Defines the paths.
    /// </summary>
    public static class Path
    {
        #region Directories
        /// <summary>
        /// The directory of sounds.
        /// </summary>
        public static readonly string SoundDir = "Audio" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of music.
        /// </summary>
        public static readonly string MusicDir = SoundDir + "Music" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of sound effects.
        /// </summary>
        public static readonly string SoundEffDir = SoundDir + "Audio_Effects" + System.IO.Path.DirectorySeparatorChar;


        /// <summary>
        /// The directory of UIs.
        /// </summary>
        public static readonly string UIDir = "UIs" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The menu data directory.
        /// </summary>
        public static readonly string MenuDir = UIDir + "Menu" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The parent data directory of card data.
        /// </summary>
        public static readonly string CardParentDir = UIDir + "Cards_Parent" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The card data directory.
        /// </summary>
        public static readonly string CardDir = UIDir + "Cards" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The hint card data directory.
        /// </summary>
        public static readonly string HintDir = UIDir + "Hints" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of characters.
        /// </summary>
        public static readonly string CharDir = UIDir + "Characters" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory name of effects.
        /// </summary>
        public static readonly string GfxEff = "Effects" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of effects.
        /// </summary>
        public static readonly string EffDir = UIDir + GfxEff;

        /// <summary>
        /// The directory of the background.
        /// </summary>
        public static readonly string BGDir = UIDir + "Backgrounds" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of map effects.
        /// </summary>
        public static readonly string MapEffDir = UIDir + GfxEff + "Map_Effects" + System.IO.Path.DirectorySeparatorChar;
        
        /// <summary>
        /// The directory of UI effects.
        /// </summary>
        public static readonly string UIEffDir = UIDir + GfxEff + "UI_Effects" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The Data Directory.
        /// </summary>
        public static readonly string DataDir = "Data" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The parent directory of custom deck names.
        /// </summary>
        public static readonly string DeckNameDir = DataDir + "Deck_Names" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of custom deck names.
        /// </summary>
        public static readonly string DeckDir = DeckNameDir + "Decks" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of fonts.
        /// </summary>
        public static readonly string FontDir = DataDir + "Fonts" + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// The directory of languages.
        /// </summary>
        public static readonly string LanguageDir = "Languages" + System.IO.Path.DirectorySeparatorChar;
        #endregion

        /// <summary>
        /// CFG file of languages.
        /// </summary>
        public static readonly string LangList = LanguageDir + "Language_Info.xml";

        /// <summary>
        /// CFG file of card deck types.
        /// </summary>
        public static readonly string DeckList = DataDir + "Cards_List.xml";

        /// <summary>
        /// CFG file of card types.
        /// </summary>
        public static readonly string CardList = DataDir + "Card_Type_List.xml";
    }
}
