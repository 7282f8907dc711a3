using System;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Core;
using MelviRix.Data.Core;

namespace MelviRix.Graph.Trend
{
	/// <summary>
	/// 軸クラス
	/// </summary>
	public abstract class Axis : GraphObj
	{
		/// <summary>
		/// Pixel lengths of major and minor grid ticks before any scaling.
		/// </summary>
		protected const int baseMajorGridLength = 5;
		protected const int baseMinorGridLength = 3;

		protected DigitFormat	formatType;
		protected string		format;
		protected string		label;
		protected string		unit;

		protected int majorGridLength = baseMajorGridLength;
		protected int minorGridLength = baseMinorGridLength;

		public Axis(GraphObj parent = null, int x=0, int y=0, int width=0, int height=0) : base(parent, x, y, width, height)
		{
			formatType = DigitFormat.NONE;
			format = "";
			label = "";
			unit = "";
		}

		/// <summary>
		/// 軸の描画をする
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="pos00">始点の位置</param>
		/// <param name="pos01">次点の位置</param>
		public virtual void DrawGrid(Object dc, int pos00, int pos01){
		}

		/// <summary>
		/// 軸の描画をする
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="pos00">始点の位置</param>
		/// <param name="pos01">次点の位置</param>
		/// <param name="color">色オブジェクト</param>
		public virtual void DrawGrid(Object dc, int pos00, int pos01, PColor color){
			// Without a density this draws at Normal density.
			DrawGrid(dc, GridDensity.Normal, pos00, pos01, color);
		}

		/// <summary>
		/// 軸の描画をする
		/// </summary>
		/// <param name="dc">描画先の情報</param>
		/// <param name="density">グリッドの密度</param>
		/// <param name="pos00">始点の位置</param>
		/// <param name="pos01">次点の位置</param>
		/// <param name="color">色オブジェクト</param>
		public virtual void DrawGrid(Object dc, GridDensity density, int pos00, int pos01, PColor color) {
		}

		public override void SetFormat(string format){
			this.format = format;
		}

		public override void SetFormat(DigitFormat format) {
			this.formatType = format;
		}

		public override void SetLabel(string label){
			this.label = label;
		}

		public override void SetUnit(string unit){
			this.unit = unit;
		}

		/// <summary>
		/// ラベルを取得する
		/// </summary>
		/// <returns>rラベル</returns>
		public override string GetDisplayLabel(){
			// Joined with a space even when the unit is empty, leaving a trailing space.
			return label + " " + unit;
		}

		/// <summary>
		/// 単位テキストを取得する
		/// </summary>
		/// <returns>単位</returns>
		public string GetUnit(){
			return unit;
		}
	}
}
