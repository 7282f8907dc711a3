/*
 * Draws a mark spanning two data numbers, the inherited dataNo as cursor A and cursorB, as a
 * double-headed horizontal arrow at the fraction offsetY of the scroll area's height. A note box
 * below it holds the text label, the time between the cursors and each visible wave's value
 * difference. DrawPrivate lays out the line and note and refreshes rcNote and rightPadDataNo,
 * while IsCursorSelected hit-tests the cursor ends, the line and the note. A drag runs MouseDown,
 * which records the part hit, then MouseMove, which moves that part and redraws the TrendGraph,
 * then MouseUp, which writes the parameters back through SetMark.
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
	public class MarkCursor : MarkBase
	{
		private enum MarkPartType
		{
			None,
			CursorA,
			CursorB,
			Horizon,
			Note
		}

		// 描画スペース
		protected const int rectLeftPad = 10;
		protected const int rectTopPad = 10;

		// 右側の余白
		protected long rightPadDataNo = 0;

		// 描画生成物
		protected Rectangle rcNote = Rectangle.Empty;

		// カーソル判定
		private static Point preMousePos = Point.Empty;
		/// <summary>
		/// Part being dragged, kept from the left button press until the next release; DrawPrivate
		/// shows the dotted guide only while it is CursorA or CursorB.
		/// </summary>
		private MarkPartType moveType = MarkPartType.None;
		/// <summary>
		/// Set by MouseMove only when a drag really moved something, then consumed and cleared by
		/// MouseUp; a press without movement leaves it false so a right release can raise
		/// ContextActivated.
		/// </summary>
		protected bool positionChanged = false;

		// パラメータ
		protected String textLabel;
		protected long cursorB;
		/// <summary>
		/// Vertical placement as a fraction of the scroll height; CalcYPosition multiplies it out,
		/// and a Horizon drag keeps it between 0.01 and 0.95.
		/// </summary>
		protected double offsetY;
		protected bool showDiffInfo;
		protected bool showDiffTime;

		public long CursorA
		{
			get
			{
				return this.dataNo;
			}
		}

		public long CursorB
		{
			get
			{
				return this.cursorB;
			}
		}

		public long RightPadDataNo
		{
			get
			{
				return this.rightPadDataNo;
			}
		}

		public MarkCursor(GraphObj parent,
			int markNo, long group, long dataNo, string note,
			IDataProvider provider)
			: base(parent, markNo, group, dataNo, note, provider)
		{
			this.rcNote = Rectangle.Empty;
			preMousePos = Point.Empty;
			this.moveType = MarkPartType.None;
			this.positionChanged = false;
		}

		// クリックイベント用メソッド
		public bool IsPtInNote(Point point)
		{
			return this.rcNote.Contains(point);
		}

		public bool IsPtInNoteLine(Point point)
		{
			return (this.IsCursorSelected(point) != MarkPartType.None);
		}

		// 時間ラベル作る
		public override string MakeTimeString()
		{
			string timeLine = "";
			// The span in samples times provider.Interval is read as seconds, and the largest unit
			// whose threshold is exceeded is used: 5000 samples at 0.001 give dev = 5, shown as
			// 5.00s. Exactly 3600 falls to the minute branch as 60.00min, and a span of 0.000001
			// or less, including zero, returns an empty string.
			double dev = (this.cursorB - this.dataNo) * provider.Interval;
			if (dev > 3600)
			{
				timeLine = string.Format("{0:0.00}h", dev / 3600);
			}
			else if (dev > 60)
			{
				timeLine = string.Format("{0:0.00}min", dev / 60);
			}
			else if (dev > 1)
			{
				timeLine = string.Format("{0:0.00}s", dev);
			}
			else if (dev > 0.001)
			{
				timeLine = string.Format("{0:0.00}ms", dev * 1000);
			}
			else if (dev > 0.000001)
			{
				timeLine = string.Format("{0:0.00}us", dev * 1000 * 1000);
			}
			return timeLine;
		}

		/// <summary>
		/// マークのパラメータ文字列を解析
		/// </summary>
		public override void ParseParam(string param)
		{
			if (!DataMarkHelper.TryParseMarkCursorParam(param, ref this.cursorB, ref this.textLabel, ref this.offsetY, ref this.showDiffInfo, ref this.showDiffTime))
			{
				this.textLabel = "";
				this.cursorB = -1;
				this.offsetY = 0.001;
				this.showDiffInfo = true;
				this.showDiffTime = true;
			}

			// Swaps the cursors when needed so dataNo <= cursorB, which the drag rules in
			// MouseMove build on; rightPadDataNo starts at cursorB until a draw recomputes it.
			CheckCursor(ref this.dataNo, ref this.cursorB);
			this.rightPadDataNo = this.cursorB;
		}

		// 描画用メソッド
		public override void DrawPrivate(object dc)
		{
            DrawIF.SaveState(dc);
            Clip(dc);

			// 描画位置を計算
			TrendGraph root = GetParent(typeof(TrendGraph)) as TrendGraph;
			TrendScreen scroll = root.scroll as TrendScreen;
			TrendAxis xAxis = root.XAxis;
			DataStatus addInf = DataStatus.Normal;
			Point origin = Point.Empty;
			scroll.GetOrigin(ref origin);
			int xpos = xAxis.GetX(this.dataNo, ref addInf) + origin.X;
			int xpos2 = xAxis.GetX(this.cursorB, ref addInf) + origin.X;
			Rectangle location = new Rectangle();
			this.parent.GetLocation(ref location);
			int ypos = location.Top + this.CalcYPosition();

			DrawIF.DrawArrowLine(dc, new Point(xpos, ypos), new Point(xpos2, ypos), MarkColor,
				LineTypes.Solid, LineArrow.Both);

			// メモ
			int fontSize = this.FontSize - 4;
			string label = GetLabel();
			Rectangle rc = CalcNoteRect(dc, label);

			// メモ矩形更新（右パス考慮）
			UpdateNoteRect(rc);

			DrawIF.FillRectangle(dc, GetBackground(), this.rcNote);
			DrawIF.DrawRectangle(dc, MarkColor, this.rcNote, 1);
			DrawIF.DrawText(dc, rcNote.X, rcNote.Y, fontSize, label, MarkColor);

			// カーソル移動中は破線を表示
			Rectangle locationScreen = new Rectangle();
			if (this.moveType == MarkPartType.CursorA || this.moveType == MarkPartType.CursorB)
			{
				// クリップ領域を除いた箇所にまで表示
				root.GetLocation(ref locationScreen);

				int xPos = 0;
				if (moveType == MarkPartType.CursorA)
				{
					xPos = xpos;
				}
				else if (moveType == MarkPartType.CursorB)
				{
					xPos = xpos2;
				}
				DrawIF.DrawDotLine(dc, new Point(xPos, locationScreen.Top), new Point(xPos, locationScreen.Bottom), MarkColor);
			}

			DrawIF.RestoreState(dc);
		}

		// ラベル情報取得
		public override string GetLabel()
		{
			string str = this.textLabel;
			if (this.showDiffTime)
			{
				if (!string.IsNullOrEmpty(str))
				{
					str += "\n";
				}
				str += this.MakeTimeString();
			}
			if (this.showDiffInfo)
			{
				if (!string.IsNullOrEmpty(str))
				{
					str += "\n";
				}
				str += this.MakeDataValueString();
			}
			return str;
		}

		// クリッピング矩形の取得
		public override void GetClipRect(out Rectangle rect)
		{
			(this.GetParent(typeof(TrendGraph)) as TrendGraph).scroll.GetClipRect(out rect);
		}

		// マウスがポイントしているか?
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			return (IsCursorSelected(point) != MarkPartType.None && CheckMode(visible, enable));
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
				this.positionChanged = false;
			}
		}

		// マウス移動イベント
		public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
		{

			if (button == MouseButtons.Left)
			{
				bool changed = false;
				long currentDataNo = GetDataNo(point.X);
				// Cursor A moves only to a data number strictly below cursorB and cursor B only
				// strictly above dataNo, so a drag cannot make the cursors meet or cross; a
				// pointer position that breaks this is ignored.
				if (this.moveType == MarkPartType.CursorA && currentDataNo != this.dataNo
					&& currentDataNo < this.cursorB)
				{
					this.dataNo = currentDataNo;
					changed = true;
				}
				else if (this.moveType == MarkPartType.CursorB && currentDataNo != this.cursorB
					&& currentDataNo > this.dataNo)
				{
					this.cursorB = currentDataNo;
					changed = true;
				}
				else if (this.moveType == MarkPartType.Horizon && point != MarkCursor.preMousePos)
				{
					Rectangle location = new Rectangle();
					(GetParent(typeof(TrendGraph)) as TrendGraph).scroll.GetLocation(ref location);

					// Turns the pixel delta into a fraction of the scroll height: 40 pixels down
					// in a 400-pixel area adds 0.1. preMousePos then advances so each move adds
					// only its own delta.
					this.offsetY += (point.Y - preMousePos.Y) * 1.0 / location.Height;
					if (this.offsetY < 0.01)
					{
						this.offsetY = 0.01;
					}
					if (this.offsetY > 0.95)
					{
						this.offsetY = 0.95;
					}
					MarkCursor.preMousePos = point;
					changed = true;
				}
				if (changed)
				{
					this.positionChanged = true;

					TrendGraph parent = (GetParent(typeof(TrendGraph)) as TrendGraph);
					parent.Draw();
					parent.Flush();
				}
			}
		}

		// マウス移動時のマウスカーソルの形状を変更
		public override void MouseMove(Point point, Gesture gesture = null)
		{
			MarkPartType type = this.IsCursorSelected(point);
			GraphPane pane = GetPane();

			if (pane != null)
			{
				if (type == MarkPartType.CursorA || type == MarkPartType.CursorB)
				{
					pane.SetCursor(CursorType.Pointer);
				}
				else if (type == MarkPartType.Horizon)
				{
					pane.SetCursor(CursorType.HResize);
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
			// Any drag state is cleared on every release.
			this.moveType = MarkPartType.None;

			// After a drag the new cursors and offset are saved through SetMark and no context
			// menu opens, even on a right release; only a right release without a drag raises
			// ContextActivated.
			if (this.positionChanged)
			{
				this.positionChanged = false;
				this.SetMark(this.dataNo, DataMarkHelper.MakeMarkCursorParam(this.cursorB, this.textLabel, this.offsetY, this.showDiffInfo, this.showDiffTime));

				GraphObj graph = (GetParent(typeof(TrendGraph)) as TrendGraph);
				graph.Draw();
				graph.Flush();
			}
			else if (button == MouseButtons.Right)
			{
				if (this.ContextActivated != null)
				{
					this.ContextActivated(this, null);
				}
			}
		}

		#region 座標計算
		// メモ矩形計算
		protected virtual Rectangle CalcNoteRect(object dc, string label)
		{
            // Centres the box on the midpoint of the two cursor positions, 10 pixels below the
            // line on screen or 40 when printing: cursors at x 100 and 300 with a 60-pixel label
            // give left = 170. Two extra pixels of width leave room for the border.
            int fontSize = this.FontSize - 4;
            Size szNote = DrawIF.MeasureString(dc, label, fontSize);

			int xpos = this.GetPosition(this.dataNo);
			int xpos2 = this.GetPosition(this.cursorB);
			int left = (xpos + xpos2) / 2 - szNote.Width / 2;

			Point origin = Point.Empty;
			this.GetOrigin(ref origin);
			int top = origin.Y + this.CalcYPosition() + (isPrint ? 40 : 10);

			Rectangle rc = new Rectangle(left, top, szNote.Width + 2, szNote.Height);
			return rc;
		}
		// メモ矩形更新
		protected virtual void UpdateNoteRect(Rectangle rc)
		{
			this.rcNote = rc;

			// When the note's right edge lies past cursor B, the pixel distance from cursor A to
			// that edge is converted back to a data count so rightPadDataNo covers the whole box;
			// otherwise it is just cursorB.
			TrendAxis axis = (this.GetParent(typeof(TrendGraph)) as TrendGraph).XAxis;
			int startx = this.GetPosition(this.dataNo);

			int endx = this.GetPosition(this.cursorB);
			if (endx < rc.Right)
			{
				endx = rc.Right;
				this.rightPadDataNo = this.dataNo + ConvertDistanceToDataNum(endx - startx, axis.DataPerLine);
			}
			else
			{
				this.rightPadDataNo = this.cursorB;
			}
		}
		#endregion

		#region 計算
		// 距離をデータ件数に変換
		private static int ConvertDistanceToDataNum(int distance, int dataPerLine)
		{
			// A positive dataPerLine is samples per pixel, so 10 pixels at 4 give 10*4 - 4 + 1 =
			// 37; a negative one is pixels per sample, so 10 pixels at -3 give 9 / 3 + 1 = 4.
			int result = 0;
			if (dataPerLine > 0)
			{
				result = (distance * dataPerLine) - dataPerLine + 1;
			}
			else
			{
				result = ((distance - 1) / -dataPerLine) + 1;
			}
			return result;
		}

		// カーソルパラメータチェック
		private static void CheckCursor(ref long cursorA, ref long cursorB)
		{
			if (cursorA > cursorB)
			{
				long temp = cursorA;
				cursorA = cursorB;
				cursorB = temp;
			}
		}
		#endregion

		#region カーソル操作
		protected long GetDataNo(int x)
		{
			// An axis result of -1 becomes 0, and with a provider present the value is capped at
			// one below provider.NextNo.
			long dataNo = (GetParent(typeof(TrendGraph)) as TrendGraph).XAxis.GetDataNo(x);
			if (dataNo == -1)
			{
				dataNo = 0;
			}
			if (this.provider != null && dataNo >= this.provider.NextNo)
			{
				dataNo = this.provider.NextNo - 1;
			}
			return dataNo;
		}

		private int GetPosition(long cursor)
		{
			DataStatus addInf = DataStatus.Normal;
			TrendGraph root = GetParent(typeof(TrendGraph)) as TrendGraph;
			XAxis xAxis = root.XAxis;
			TrendScreen scroll = root.scroll as TrendScreen;
			Point origin = Point.Empty;
			scroll.GetOrigin(ref origin);

			return xAxis.GetX(cursor, ref addInf) + origin.X;
		}

		/// <summary>
		/// One line per visible wave that has a channel: its tag comment in parentheses, then the
		/// value at cursorB minus the value at dataNo, or a dash when either sample's status is not
		/// Normal. Every line, the last included, ends with a newline.
		/// </summary>
		private string MakeDataValueString()
		{
			TrendScreen scroll = (GetParent(typeof(TrendGraph)) as TrendGraph).scroll as TrendScreen;
			int childNum = scroll.GetChildNum(typeof(Wave));
			string str = "";
			for (int i = 0; i < childNum; i++)
			{
				Wave wave = scroll.GetChild(i, typeof(Wave)) as Wave;
				if ((wave != null) && wave.Visible)
				{
					IChannel dataAny = wave.GetChannel();
					if (dataAny != null)
					{
						double d, d2;
						DataStatus addInf, addInf2;
						byte mask, mask2;
						wave.GetData(this.dataNo, out d, out addInf, out mask);
						wave.GetData(this.cursorB, out d2, out addInf2, out mask2);

						str += string.Format("({0}) ", dataAny.GetTagInfo().tagComment);

						if (addInf == DataStatus.Normal && addInf2 == DataStatus.Normal)
						{
							str += DataHelper.ConvertValueToString((d2 - d), DataStatus.Normal, 4, dataAny.GetUnit(), 2);
						}
						else
						{
							str += "-";
						}
						str += "\n";
					}
				}
			}
			return str;
		}

		/// <summary>
		/// Tests in GetVX coordinates with CalcYPosition alone, without the origin and top offsets
		/// used for drawing: 5x5 boxes centred on each end, a 5-pixel band from A to B, and the
		/// note rebuilt at the centre with rcNote's size 10 pixels below. The note is tested first
		/// and wins where they overlap, though MouseMove has no branch that drags it.
		/// </summary>
		private MarkPartType IsCursorSelected(Point point)
		{
			MarkPartType type = MarkPartType.None;

			// マーク位置
			TrendGraph parent = (GetParent(typeof(TrendGraph)) as TrendGraph);
			TrendAxis xAxis = parent.XAxis;
			DataStatus addInf = DataStatus.Normal;
			int xPosA = xAxis.GetVX(this.dataNo, ref addInf);
			int xPosB = xAxis.GetVX(this.cursorB, ref addInf);

			// 配置座標
			int ypos = this.CalcYPosition();

			// 選択枠
			Rectangle rectCursorA = new Rectangle(xPosA - 2, ypos - 2, 5, 5);
			Rectangle rectCursorB = new Rectangle(xPosB - 2, ypos - 2, 5, 5);
			Rectangle rectHorizonLine = new Rectangle(xPosA, ypos - 2, xPosB - xPosA, 5);
			Rectangle rectNote = new Rectangle((xPosA + xPosB) / 2 - this.rcNote.Width / 2, ypos + 10, this.rcNote.Width, this.rcNote.Height);

			// 選択判定
			if (rectNote.Contains(point))
			{
				type = MarkPartType.Note;
			}
			else if (rectCursorA.Contains(point))
			{
				type = MarkPartType.CursorA;
			}
			else if (rectCursorB.Contains(point))
			{
				type = MarkPartType.CursorB;
			}
			else if (rectHorizonLine.Contains(point))
			{
				type = MarkPartType.Horizon;
			}
			else
			{
				type = MarkPartType.None;
			}

			return type;
		}

		/// <summary>
		/// Truncates scroll height times offsetY: a height of 400 and offsetY 0.25 give 100 pixels.
		/// </summary>
		private int CalcYPosition()
		{
			return (int)((this.GetParent(typeof(TrendGraph)) as TrendGraph).scroll.Height * this.offsetY);
		}
		#endregion
	}
}
