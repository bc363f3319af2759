namespace BansheeGz.BGSpline.Components {
	
	
	using System;
	
	
	/// <summary>Pixels per unit</summary>
	[Serializable]
	public struct BGPpu{
		/// <summary>
		/// Used as a ratio, mesh over reference, in PPU UV mode. A zero reference value makes the
		/// UVs non-finite.
		/// </summary>
		private int pixelsX;
		
		private int pixelsY;
		
		/// <summary> 'Pixels per unit' along x</summary> 
		public int PixelsX{
			get{return pixelsX;}
			set{pixelsX = value;}
		}

		/// <summary> 'Pixels per unit' along y</summary> 
		public int PixelsY{
			get{return pixelsY;}
			set{pixelsY = value;}
		}

		/// <param name="x">'pixels per unit' along x</param>
		/// <param name="y">'pixels per unit' along y</param>
		public BGPpu(int x, int y){
			pixelsX = x;
			pixelsY = y;
		}
	}
}
