/*
 * Holds the tunable settings of the substance-extraction minigame, each tagged with an external
 * resource key, and turns the semicolon-separated colour string into a Color.
 */
using UnityEngine;
using System;
using CoreEngine;

[SwrveClass("Minigame.ExtractSubstance")]
public sealed class ExtractSubstancePresets : MinigamePresets<ExtractSubstancePresets.Preset>
{
    [Serializable]
    public class Preset : MinigamePreset
    {
        [SwrveResource("MagnifierScale")]
        [Range(0.25f, 2)]
        public float _magnifierScale;


        [SwrveResource("RepulsionFactorPercent")]
        [Slider(0, 100)]
        public float _repulsionFactorPercent = 50;
        [Slider(1, 10)]
        [SwrveResource("ItemCount")]
        public int _itemCount = 1;

        [Range(0, 100)]
		[SerializeField]
		[SwrveResource("SizePercent")]
        public float _sizePercent = 100;


		[SerializeField]
		[SwrveResource("AwnserColor")]
		public string color = "183;255;255;135";

		public Color answerColor=new Color(0.72f,1f,1f,0.53f);

        public float Scale { get { return _sizePercent / 100; } }


		/// <summary>
		/// Splits color into four integer parts 0–255 and divides each by 255, so "255;0;0;255"
		/// gives (1,0,0,1); a part count other than four, or any part that isn't an integer,
		/// returns answerColor instead.
		/// </summary>
		public Color GetAnwserColor()
		{
			string[] sp = color.Split(';');
			int[] spi = new int[4];
			if(sp.Length == 4)
			{
				for (int i = 0; i < sp.Length; i++) {
					if( int.TryParse(sp[i],out spi[i]))
					{
					} else {
						return answerColor;
					}
				}
				return new Color (spi[0] / 255f, spi[1] / 255f, spi[2] / 255f, spi[3] / 255f);
			} 
			return answerColor;
		}

    }
}
