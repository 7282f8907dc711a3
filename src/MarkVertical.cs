/*
 * Draws a vertical double-headed arrow at the mark's data number between the values yMin and yMax
 * of the wave numbered waveNo. A note beside it holds showText and, when showDiff is set, the
 * absolute difference of the two values. Nothing is drawn or hit while that wave is missing or
 * hidden. Dragging the top end sets yMax, the bottom end yMin and the line itself dataNo, each
 * redrawing the TrendGraph, and the button release stores the new values through SetMark.
 */
using System;
using System.Linq;
using System.Drawing;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Core;
using MelviRix.Data.Core;

namespace MelviRix.Graph.Trend
{
	public class MarkVertical : MarkBase
	{
		private enum MarkPartType
		{
			None,
			TopArrow,
			BottomArrow,
			VerticalLine,
			Note
		}

		// パラメータ
		protected int waveNo;
		protected double yMin;
		protected double yMax;
		protected string showText;
		protected bool showDiff;

		// 描画生成物
		protected Rectangle rcNote = Rectangle.Empty;

		// カーソル判定
		private static Point preMousePos;
		protected bool positionChanged = false;
		private MarkPartType moveType = MarkPartType.None;

		public MarkVertical(GraphObj parent,
			int markNo, long group, long dataNo, string note,
			IDataProvider provider)
			: base(parent, markNo, group, dataNo, note, provider)
		{
		}

		public override void ParseParam(string param)
		{
			if (!DataMarkHelper.TryParseMarkVerticalParam(param, ref waveNo, ref yMin, ref yMax, ref showText, ref showDiff))
			{
				waveNo = -1;
				yMin = 0;
				yMax = 0;
				showText = "";
				showDiff = false;
			}
		}

		// 描画用メソッド
		public override void DrawPrivate(object dc)
		{
			Wave wave = GetWave();
			if (wave != null && wave.Visible)
			{
				DrawIF.SaveState(dc);
				Clip(dc);
				int xPos = GetXPosition();
				int y1Pos = GetYPosition(wave, yMin);
				int y2Pos = GetYPosition(wave, yMax);
				int fontSize = this.FontSize - 4;

				// 表示メモ
				string label = GetLabel();
				Size szNote = DrawIF.MeasureString(dc, label, fontSize);
				// Places the note 5 pixels right of the line, or 20 when printing, centred between
				// the ends: ends at y 300 and 100 with a 20-pixel-high label give a top of (300 +
				// 100 - 20) / 2 = 190. rcNote keeps this drawing-space rectangle for hit testing.
				rcNote = new Rectangle(
					xPos + (isPrint ? 20 : 5),
					(y1Pos + y2Pos - szNote.Height) / 2,
					szNote.Width + 2, szNote.Height);

				DrawIF.FillRectangle(dc, GetBackground(), rcNote);
				DrawIF.DrawRectangle(dc, MarkColor, rcNote, 1);
				DrawIF.DrawText(dc, rcNote.X, rcNote.Y, fontSize, label, MarkColor);

				DrawIF.DrawArrowLine(dc, new Point(xPos, y1Pos), new Point(xPos, y2Pos), MarkColor,
					LineTypes.Solid, LineArrow.Both);

				// カーソル移動中は破線を表示
				if (this.moveType == MarkPartType.TopArrow || this.moveType == MarkPartType.BottomArrow)
				{
					// クリップ領域を除いた箇所にまで表示
					Rectangle location = new Rectangle();
					(GetParent(typeof(TrendGraph)) as TrendGraph).GetLocation(ref location);

					int yPos = 0;
					// The guide runs through the end being dragged: yMax's position for the top
					// arrow and yMin's for the bottom.
					if (moveType == MarkPartType.TopArrow)
					{
						yPos = y2Pos;
					}
					else if (moveType == MarkPartType.BottomArrow)
					{
						yPos = y1Pos;
					}
					DrawIF.DrawDotLine(dc, new Point(location.Left, yPos), new Point(location.Right, yPos), MarkColor);
				}

				DrawIF.RestoreState(dc);
			}
		}

		// ラベル情報取得
		public override string GetLabel()
		{
			string str = showText;
			if (showDiff)
			{
				YAxis yAxis = GetWave()?.GetYAxis();
				if (yAxis != null)
				{
					string unit = yAxis.GetUnit();
					IChannel ch = GetChannel();
					if (ch != null)
					{
						if (!string.IsNullOrEmpty(str))
						{
							str += "\n";
						}

						// Math.Abs makes the text independent of which end is higher; nothing is
						// added when the wave has no Y axis or no channel.
						string valueStr = DataHelper.ConvertValueToString(Math.Abs(yMax - yMin), DataStatus.Normal, 4, ch.GetUnit(), 2);
						str += valueStr;
					}
				}
			}
			return str;
		}

		// クリッピング矩形の取得
		public override void GetClipRect(out Rectangle rect)
		{
			(GetParent(typeof(TrendGraph)) as TrendGraph).scroll.GetClipRect(out rect);
		}

		// マウスがポイントしているか?
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			return IsCursorSelected(point) != MarkPartType.None && CheckMode(visible, enable);
		}

		// マウスボタンダウンイベント
		public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				moveType = IsCursorSelected(point);
				if (moveType != MarkPartType.None)
				{
					preMousePos = point;
				}
				positionChanged = false;
			}
		}

		// マウス移動イベント
		public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
		{

			if (button == MouseButtons.Left)
			{
				bool changed = false;
				long currentDataNo = GetDataNo(point.X);
				// Unlike MarkCursor the ends are not ordered, so yMax may be dragged below yMin.
				// preMousePos never advances here, so the comparison is only against the press
				// point.
				if (moveType == MarkPartType.TopArrow && point != preMousePos)
				{
					this.yMax = GetYAxisValueAtPosition(point);
					changed = true;
				}
				else if (moveType == MarkPartType.BottomArrow && point != preMousePos)
				{
					this.yMin = GetYAxisValueAtPosition(point);
					changed = true;

				}
				else if (moveType == MarkPartType.VerticalLine && currentDataNo != this.dataNo)
				{
					this.dataNo = currentDataNo;
					changed = true;
				}

				if (changed)
				{
					GraphObj parent = GetParent(typeof(TrendGraph)) as TrendGraph;
					parent.Draw();
					parent.Flush();

					positionChanged = true;
				}
			}
		}

		// マウス移動時のマウスカーソルの形状を変更
		public override void MouseMove(Point point, Gesture gesture = null)
		{
			MarkPartType type = IsCursorSelected(point);
			GraphPane pane = GetPane();

			if (pane != null)
			{
				// The shapes are the other way round from MarkCursor: resize for the arrow ends
				// and pointer for the line.
				if (type == MarkPartType.TopArrow || type == MarkPartType.BottomArrow)
				{
					pane.SetCursor(CursorType.HResize);
				}
				else if (type == MarkPartType.VerticalLine)
				{
					pane.SetCursor(CursorType.Pointer);
				}
				else
				{
					pane.SetCursor(CursorType.Arrow);
				}
			}
		}

		// マウスボタンアップイベント
		public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
		{
			// After a drag, the mark parameters are saved and no context menu is raised, even for
			// a right button release. The dashed guide line ends with every release.
			this.moveType = MarkPartType.None;
			if (positionChanged)
			{
				this.positionChanged = false;
				// Only the five parameters go into the string; dataNo is passed as SetMark's first
				// argument.
				this.SetMark(this.dataNo, DataMarkHelper.MakeMarkVerticalParam(this.waveNo, this.yMin, this.yMax, this.showText, this.showDiff));

				GraphObj graph = (this.GetParent(typeof(TrendGraph)) as TrendGraph);
				graph.Draw();
				graph.Flush();
			}
			else if (button == MouseButtons.Right)
			{
				if (ContextActivated != null)
				{
					ContextActivated(this, null);
				}
			}
		}

		private Wave GetWave()
		{
			return (GetParent(typeof(TrendGraph)) as TrendGraph).scroll.GetChild(this.waveNo, typeof(Wave)) as Wave;
		}

		private IChannel GetChannel()
		{
			IChannel ch = null;
			Wave wave = this.GetWave();
			if (wave != null)
			{
				ch = wave.GetChannel();
			}
			return ch;
		}

		private int GetXPosition()
		{
			DataStatus addInf = DataStatus.Normal;
			TrendGraph root = GetParent(typeof(TrendGraph)) as TrendGraph;
			TrendScreen scroll = root.scroll as TrendScreen;

			Point origin = Point.Empty;
			scroll.GetOrigin(ref origin);
			return root.XAxis.GetX(dataNo, ref addInf) + origin.X;
		}

		private int GetYPosition(Wave wave, double value)
		{
			TrendGraph root = GetParent(typeof(TrendGraph)) as TrendGraph;
			DataStatus addInf = DataStatus.Normal;
			// Adds the TrendGraph's top edge to the wave's y for the value, giving a drawing-space
			// position.
			int yValue = wave.GetY(value, ref addInf);
			Rectangle location = new Rectangle();
			root.GetLocation(ref location);
			return yValue + location.Top;
		}

		private double GetYAxisValueAtPosition(Point point)
		{
			double value = 0;
			Wave wave = this.GetWave();
			if (wave.Visible)
			{
				YAxis yAxis = wave.GetYAxis();
				if (yAxis != null)
				{
					TrendGraph root = GetParent(typeof(TrendGraph)) as TrendGraph;
					TrendScreen scroll = root.scroll as TrendScreen;
					// Reverses GetYPosition by removing the scroll transformation and the graph's
					// top edge before asking the Y axis for a value. A hidden wave or one without
					// a Y axis yields 0, which then becomes the dragged end's value.
					int y = point.Y - scroll.Transformation().Y;
					Rectangle location = new Rectangle();
					root.GetLocation(ref location);
					y -= location.Top;
					yAxis.GetValue(y, ref value);
				}
			}
			return value;
		}

		private long GetDataNo(int x)
		{
			// Same mapping as in MarkCursor: -1 becomes 0 and, with a provider, the result is
			// capped one below NextNo.
			long dataNo = (GetParent(typeof(TrendGraph)) as TrendGraph).XAxis.GetDataNo(x);
			if (dataNo == -1)
			{
				dataNo = 0;
			}
			if (provider != null && dataNo >= provider.NextNo)
			{
				dataNo = provider.NextNo - 1;
			}
			return dataNo;
		}

		private MarkPartType IsCursorSelected(Point point)
		{
			MarkPartType type = MarkPartType.None;
			Wave wave = this.GetWave();
			if (wave != null && wave.Visible)
			{
				// マーク位置
				TrendGraph parent = (GetParent(typeof(TrendGraph)) as TrendGraph);
				TrendScreen scroll = parent.scroll as TrendScreen;
				TrendAxis xAxis = parent.XAxis;
				DataStatus addInf = DataStatus.Normal;
				int xPos = xAxis.GetVX(this.dataNo, ref addInf);

				// 配置座標
				Point ofset = scroll.Transformation();
				int yPosMax = this.GetYPosition(wave, yMax) + ofset.Y;
				int yPosMin = this.GetYPosition(wave, yMin) + ofset.Y;

				// 選択枠
				Rectangle rectTop = new Rectangle(xPos - 2, yPosMax - 2, 5, 5);
				Rectangle rectBottom = new Rectangle(xPos - 2, yPosMin - 2, 5, 5);
				// The band starts 3 pixels below the higher end and is 5 pixels shorter than the
				// span, so it meets the 5x5 end boxes without overlap: ends at 100 and 300 give
				// boxes 98-102 and 298-302 and a band 103-297. Spans of 5 pixels or less give zero
				// or negative height, which Contains never matches.
				Rectangle rectVertical = new Rectangle(xPos - 2, Math.Min(yPosMax, yPosMin) + (5 - 2), 5, Math.Abs(yPosMin - yPosMax) - 5);
				// メモはスクロール対応
				Rectangle rectNote = rcNote;
				rectNote.Offset(ofset);

				// 選択判定
				if (rectTop.Contains(point))
				{
					type = MarkPartType.TopArrow;
				}
				else if (rectBottom.Contains(point))
				{
					type = MarkPartType.BottomArrow;
				}
				else if (rectVertical.Contains(point))
				{
					type = MarkPartType.VerticalLine;
				}
				else if (rectNote.Contains(point))
				{
					type = MarkPartType.Note;
				}
				else
				{
					type = MarkPartType.None;
				}
			}
			return type;
		}
	}
}
