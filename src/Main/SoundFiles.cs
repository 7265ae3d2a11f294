/*
 * Gives each sound asset a fixed static instance holding its path; Play and the SoundEffect
 * conversion fetch the effect by looking the instance up in MainGame.Sounds.
 */
using Microsoft.Xna.Framework.Audio;

namespace Main
{
	public class SoundFiles
	{
		readonly string fileName;

		/// <summary>
		/// Private, so the static fields below are the only instances.
		/// </summary>
		SoundFiles(string name)
		{
			fileName = name;
		}

		public override string ToString()
		{
			return fileName;
		}

		/// <summary>
		/// Same lookup as Play, so an instance can be passed wherever a SoundEffect is expected.
		/// </summary>
		public static implicit operator SoundEffect(SoundFiles file)
		{
			return MainGame.Sounds[file];
		}

		public void Play()
		{
			MainGame.Sounds[this].Play();
		}

		public static readonly SoundFiles CardDraw = new SoundFiles("Sounds/cardDraw");
		public static readonly SoundFiles Boop = new SoundFiles("Sounds/boop");
		public static readonly SoundFiles Poob = new SoundFiles("Sounds/poob");
		public static readonly SoundFiles Shuffle = new SoundFiles("Sounds/shuffle");
		public static readonly SoundFiles Wrong = new SoundFiles("Sounds/wrong");
	}
}
