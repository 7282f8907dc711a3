/*
 * Draws a vertical mark anchored at one data number of a wave, with a callout box joined to the
 * anchor by an arrow; the box can show free text and the channel number, name, value and time.
 * ParseParam reads the wave number, box offsets and display flags from the mark's parameter
 * string. ArrangePrivate and DrawPrivate share one layout path: GetPosition finds the anchor,
 * CheckPad clamps the offsets, and UpdateNoteRect stores the box and the data-number span it
 * covers. Dragging with the left button moves the box, and releasing the button writes the new
 * offsets back through SetMark. Whether a note counts as selected is decided by the parent
 * MarkNoteManager's SelectedMark.
 */
#define ERROR

using System;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Trend
{
	/// <summary>
	/// 任意情報付き垂直マーク
	/// </summary>
	public class MarkNote : MarkBase
	{
		/// <summary>
		/// 吹き出し四角のパディング付きの履歴左端時刻
		/// </summary>
		public long LeftPadDataNo
		{
			get { return this.leftPadDataNo; }
		}

		/// <summary>
		/// 吹き出し四角のパディング付きの履歴右端時刻
		/// </summary>
		public long RightPadDataNo
		{
			get { return this.rightPadDataNo; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="parent">親</param>
		/// <param name="markNo">マーク番号</param>
		/// <param name="group">グループ番号</param>
		/// <param name="dataNo">データ位置</param>
		/// <param name="note">パラメータ</param>
		/// <param name="provider">データプロバイダ</param>
		public MarkNote(GraphObj parent, int markNo, long group, long dataNo, string note, IDataProvider provider) : base(parent, markNo, group, dataNo, note, provider)
		{
			// Until the first layout in UpdateNoteRect, the callout span covers only the anchor
			// data number, and the empty rcNote makes IsPtInNote return false.
			this.leftPadDataNo = dataNo;
			this.rightPadDataNo = dataNo;
			this.rcNote = Rectangle.Empty;
			this.positionChanged = false;
		}

		/// <summary>
		/// 指定の座標がマーク吹き出しの領域かを判定する
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public bool IsPtInNote(Point point)
		{
			return this.rcNote.Contains(point);
		}

		/// <summary>
		/// パラメータの解析
		/// </summary>
		/// <param name="param"></param>
		public override void ParseParam(string param)
		{
			// If parsing fails, every display setting falls back to a default: wave -1, zero
			// offsets, no text and all flags off, which makes GetLabel return an empty string.
			if (!DataMarkHelper.TryParseMarkNoteParam(param, ref waveNo, ref xPad, ref yPad, ref showText, ref showChNo, ref showChName, ref showValue, ref showTime))
			{
				waveNo = -1;
				xPad = 0;
				yPad = 0;
				showText = "";
				showChNo = false;
				showChName = false;
				showValue = false;
				showTime = false;
			}
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="dc"></param>
		public override void DrawPrivate(object dc)
		{
			Point point;
			DataStatus status;
			Rectangle drawRect;
			// The note is laid out only when its wave exists, that wave is visible and the anchor
			// status is Normal; otherwise nothing is drawn and rcNote keeps its previous value.
			GetPosition(out point, out status, out drawRect);
			if (GetWave()?.Visible == true && status == DataStatus.Normal)
			{
				DrawIF.SaveState(dc);
				Clip(dc);
				int fsize = FontSize - 4;
				string label = GetLabel();
				Point notePos = point;
				Size size = DrawIF.MeasureString(dc, label, fsize, MelviRix.Platform.FontStyle.Regular);
				// The stored offsets pass through XS and YS into local copies, and CheckPad clamps
				// only those copies, so drawing leaves xPad and yPad unchanged.
				int xp = XS(xPad);
				int yp = YS(yPad);
				CheckPad(point, size, drawRect, ref xp, ref yp);
				notePos.Offset(xp, yp);
				// The box is 2 pixels wider than the measured text, and UpdateNoteRect also
				// refreshes the data-number span from it.
				UpdateNoteRect(new Rectangle(notePos.X, notePos.Y, size.Width + 2, size.Height));
				DrawIF.FillRectangle(dc, GetBackground(), rcNote);
				DrawIF.DrawRectangle(dc, MarkColor, rcNote, 1);
				DrawIF.DrawText(dc, rcNote.X, rcNote.Y + 1, fsize, label, MarkColor);
				// The arrow runs from the box's top-left corner to the anchor point.
				DrawIF.DrawSingleArrowLine(dc, notePos, point, MarkColor);
				DrawIF.RestoreState(dc);
			}
		}

		/// <summary>
		/// マーク表示用の文字列を取得
		/// </summary>
		/// <returns></returns>
		public override string GetLabel()
		{
			// Free text, when present, takes the first line; channel parts follow only if the wave
			// yields a channel, and each of them except the number starts with a space.
			string str = "";
			if (!string.IsNullOrEmpty(showText))
			{
				str = showText + "\n";
			}
			IChannel ch = GetChannel();
			if (ch != null)
			{
				if (showChNo)
				{
					if (TagInfoUtility.ChannelNoConvertor != null)
					{
						TagInfo t = ch.GetTagInfo();
						str += TagInfoUtility.ChannelNoConvertor(t);
					}
					else
					{
						// Without a converter the number is zero-padded to three digits, so
						// channel 7 gives CH007.
						str += string.Format("CH{0:000}", ch.GetTagInfo().channelInfo.no);
					}
				}
				if (showChName)
				{
					str += string.Format(" {0}", ch.GetTagInfo().tagComment);
				}
				if (showValue)
				{
					str += " " + MakeDataValueString();
				}
				if (showTime)
				{
					str += " " + MakeTimeString();
				}
			}

			return str;
		}

		/// <summary>
		/// 垂直マークのクリッピング領域を取得
		/// </summary>
		/// <param name="rect">クリッピング領域</param>
		public override void GetClipRect(out Rectangle rect)
		{
			(GetParent(typeof(TrendGraph)) as TrendGraph).scroll.GetClipRect(out rect);
		}

		/// <summary>
		/// マーク部分がクリックされたか
		/// </summary>
		/// <param name="point">描画ウィンドウ上のマウスの座標</param>
		/// <param name="visible">可視性の状態</param>
		/// <param name="enable">有効性の状態</param>
		/// <returns></returns>
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			// The mouse point is not tested here; a note counts as selected only when the parent
			// MarkNoteManager already holds it as SelectedMark and CheckMode passes for the given
			// flags.
			return (parent as MarkNoteManager).SelectedMark == (MarkNote)this && CheckMode(visible, enable);
		}

		/// <summary>
		/// マウスボタンを押した
		/// </summary>
		/// <param name="button">マウスボタン</param>
		/// <param name="point">描画ウィンドウ上のマウスの座標</param>
		public override void MouseDown(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				// preMousePos is static, so every MarkNote shares one drag origin; a new press
				// resets it and clears the drag flag, which lets MouseUp tell a click from a drag.
				preMousePos = point;
				positionChanged = false;
			}
		}

		/// <summary>
		/// マウス移動
		/// </summary>
		/// <param name="button">マウスボタン</param>
		/// <param name="point">描画ウィンドウ上のマウスの座標</param>
		public override void MouseMove(MouseButtons button, Point point, Gesture gesture = null)
		{
			if (button == MouseButtons.Left)
			{
				// Raw pixel deltas are added to the stored offsets, which are then clamped against
				// the current box size; the whole trend graph is redrawn and flushed on each move
				// so the box follows the pointer.
				xPad += point.X - preMousePos.X;
				yPad += point.Y - preMousePos.Y;
				preMousePos = point;
				Point anchorPoint;
				DataStatus status;
				Rectangle drawRect;
				GetPosition(out anchorPoint, out status, out drawRect);
				CheckPad(anchorPoint, rcNote.Size, drawRect, ref xPad, ref yPad);
				GraphObj graph = GetParent(typeof(TrendGraph)) as TrendGraph;
				graph.Draw();
				graph.Flush();
				positionChanged = true;
			}
		}

		/// <summary>
		/// マウスの移動を受ける
		/// </summary>
		/// <param name="point">マウスカーソルの位置(描画領域内)</param>
		public override void MouseMove(Point point, Gesture gesture = null)
		{
			GraphPane pane = GetPane();
			if (pane != null)
			{
				// rcNote is shifted by the scroll transformation before the hit test, which
				// chooses the hand cursor over the box and the arrow cursor elsewhere.
				Point pos = (GetParent(typeof(TrendGraph)) as TrendGraph).scroll.Transformation();
				Rectangle rcVNote = rcNote;
				rcVNote.Offset(pos);
				Console.WriteLine("MarkNote MouseMove, point:{0}, rcVNote:{1}", point, rcVNote);
				if (rcVNote.Contains(point))
				{
					pane.SetCursor(CursorType.Hand);
				}
				else
				{
					pane.SetCursor(CursorType.Arrow);
				}
			}
		}

		/// <summary>
		/// マウスボタンを離した
		/// </summary>
		/// <param name="button">マウスボタン</param>
		/// <param name="point">描画ウィンドウ上のマウスの座標</param>
		public override void MouseUp(MouseButtons button, Point point, Gesture gesture = null)
		{
			// A drag takes priority: releasing any button after moving the box saves the new
			// offsets into the mark parameter and skips the context event; only a right click
			// without a drag raises ContextActivated.
			if (positionChanged)
			{
				positionChanged = false;
				SetMark(dataNo, DataMarkHelper.MakeMarkNoteParam(waveNo, xPad, yPad, showText, showChNo, showChName, showValue, showTime));
			}
			else if (button == MouseButtons.Right)
			{
				if (ContextActivated != null)
					ContextActivated(this, null);
			}
		}

		/// <summary>
		/// オブジェクトの配置決め
		/// </summary>
		public override void ArrangePrivate()
		{
			// This repeats the layout of DrawPrivate, measuring against BackDC, so rcNote and the
			// data-number span are current before drawing.
			base.ArrangePrivate();
			Point point;
			DataStatus status;
			Rectangle drawRect;
			GetPosition(out point, out status, out drawRect);
			if (GetWave()?.Visible == true && status == DataStatus.Normal)
			{
				int fsize = FontSize - 4;
				string label = GetLabel();
				Point notePos = point;
				Size size = DrawIF.MeasureString(BackDC(), label, fsize, MelviRix.Platform.FontStyle.Regular);
				int xp = XS(xPad);
				int yp = YS(yPad);
				CheckPad(point, size, drawRect, ref xp, ref yp);
				notePos.Offset(xp, yp);
				UpdateNoteRect(new Rectangle(notePos.X, notePos.Y, size.Width + 2, size.Height));
			}
		}

		/// <summary>
		/// 波形の取得
		/// </summary>
		/// <returns>波形オブジェクトの参照</returns>
		private Wave GetWave()
		{
			return (GetParent(typeof(TrendGraph)) as TrendGraph).scroll.GetChild(waveNo, typeof(Wave)) as Wave;
		}

		/// <summary>
		/// 対応する波形からチャンネルを取得
		/// </summary>
		/// <returns></returns>
		private IChannel GetChannel()
		{
			IChannel ret = null;
			Wave wave = GetWave();
			if (wave != null)
			{
				ret = wave.GetChannel();
			}
			return ret;
		}

		/// <summary>
		/// 時刻指定の値を文字列にして返す
		/// </summary>
		/// <returns></returns>
		private string MakeDataValueString()
		{
			string str = "";
			Wave wave = GetWave();
			if (wave != null)
			{
				IChannel ch = wave.GetChannel();
				if (ch != null)
				{
					double value;
					DataStatus status;
					byte clr;
					wave.GetData(dataNo, out value, out status, out clr);
					if (status == DataStatus.Normal)
					{
						// decimalPoint sets the number of fixed-point digits, so 2 turns 3.14159
						// into 3.14, followed by the channel unit; a status other than Normal
						// gives its status label instead.
						string format = string.Format("F{0}", ch.GetTagInfo().decimalPoint);
						str = value.ToString(format);
						str += ch.GetTagInfo().channelInfo.unit;
					}
					else
					{
						str = DataStatusHelper.GetStatusLabel(status);
					}
				}
			}
			return str;
		}

		/// <summary>
		/// マーク設置位置の座標、データ状態、描画矩形を返す
		/// </summary>
		/// <param name="point">マーク設置位置の座標(出力)</param>
		/// <param name="status">データ状態(出力)</param>
		/// <param name="drawRect">描画矩形(出力)</param>
		private void GetPosition(out Point point, out DataStatus status, out Rectangle drawRect)
		{
			point = Point.Empty;
			status = DataStatus.Normal;
			drawRect = Rectangle.Empty;
			TrendGraph parent = GetParent(typeof(TrendGraph)) as TrendGraph;
			XAxis xAxis = parent.XAxis;
			TrendScreen scroll = (parent.scroll as TrendScreen);
			scroll.GetLocation(ref drawRect);
			Point origin = Point.Empty;
			scroll.GetOrigin(ref origin);
			// status first comes from the X axis, and when a wave exists it is overwritten by the
			// wave's data lookup and Y conversion.
			point.X = xAxis.GetX(dataNo, ref status) + origin.X;
			int y = 0;
			Wave wave = GetWave();
			if (wave != null)
			{
				double value;
				byte clr;
				wave.GetData(dataNo, out value, out status, out clr);
				// Normal and the two invalid statuses still give a Y from the value; a Y outside
				// the short range, a NO_PICTURE status or any other status pins the anchor to the
				// top of the scroll area.
				if ((status == DataStatus.Normal) || (status == DataStatus.BREAK_INVALID) || (status == DataStatus.MARK_INVALID))
				{
					y = wave.GetY(value, ref status);
					if ((y > short.MinValue) && (y < short.MaxValue) && (status != DataStatus.NO_PICTURE))
					{
						Rectangle rc = Rectangle.Empty;
						parent.GetLocation(ref rc);
						y += rc.Top;
					}
					else
					{
						y = drawRect.Top;
					}
				}
				else
				{
					y = drawRect.Top;
				}
			}
			// When no wave is found, point.Y stays 0.
			point.Y = y;
		}

		/// <summary>
		/// マークー吹き出しの更新
		/// </summary>
		/// <param name="rc">吹き出し矩形</param>
		protected virtual void UpdateNoteRect(Rectangle rc)
		{
			this.rcNote = rc;
			TrendGraph graph = GetParent(typeof(TrendGraph)) as TrendGraph;
			TrendAxis xAxis = graph.XAxis;
			DataStatus status = DataStatus.Normal;
			Point origin = Point.Empty;
			graph.scroll.GetOrigin(ref origin);
			// The box edges are compared with the pane X of the anchor to find how far the callout
			// reaches on each side.
			int baseX = xAxis.GetX(this.dataNo, ref status) + origin.X;
			// baseLeft and baseRight become the outermost X of anchor and box; an anchor at 100
			// with a box from 60 to 140 gives 40 pixels on each side, and with DataPerLine 2 each
			// side converts to 79, so the span is dataNo-79 to dataNo+79.
			int baseLeft = baseX, baseRight = baseX;
			if (baseLeft > rc.Left)
			{
				baseLeft = rc.Left;
			}
			if (baseRight < rc.Right)
			{
				baseRight = rc.Right;
			}

			this.leftPadDataNo = this.dataNo - ConvertDistanceToDataNum(baseX - baseLeft, xAxis.DataPerLine);
			this.rightPadDataNo = this.dataNo + ConvertDistanceToDataNum(baseRight - baseX, xAxis.DataPerLine);
		}

		/// <summary>
		/// 距離をデータ番号数に変換
		/// </summary>
		/// <param name="distance">距離</param>
		/// <param name="dataPerLine">時間軸単位</param>
		/// <returns>外部仕様のデータ番号数</returns>
		private static int ConvertDistanceToDataNum(int distance, int dataPerLine)
		{
			int ret = 0;
			if (dataPerLine > 0)
			{
				// For positive dataPerLine this equals (distance-1)*dataPerLine+1, so 10 and 3
				// give 28; for negative values (distance-1) is divided by the magnitude, so 10 and
				// -4 give 9/4+1 = 3.
				ret = distance * dataPerLine - dataPerLine + 1;
			}
			else
			{
				ret = ((distance - 1) / (-dataPerLine)) + 1;
			}
			return ret;
		}

		/// <summary>
		/// パディングのチェック
		/// </summary>
		/// <param name="markAnchor">垂直マークのアンカー(絶対座標)</param>
		/// <param name="markNoteSize">垂直マーク吹き出しのサイズ(ピクセル単位)</param>
		/// <param name="graphRect">フローグラフ設置矩形(絶対座標)</param>
		/// <param name="xPad">垂直マーク吹き出しのx座標のパディング値(ピクセル単位)</param>
		/// <param name="yPad">垂直マーク吹き出しのy座標のパディング値(ピクセル単位)</param>
		private static void CheckPad(Point markAnchor, Size markNoteSize, Rectangle graphRect, ref int xPad, ref int yPad)
		{
			// The horizontal offset is limited to ±250 pixels.
			if (xPad > 250)
			{
				xPad = 250;
			}
			if (xPad < -250)
			{
				xPad = -250;
			}
			// upper keeps the box bottom inside graphRect and lower keeps its top inside; a bottom
			// of 400, anchor Y of 300 and height of 20 allow at most 80. The ±250 limit is applied
			// last and wins, so -300 becomes -250 even where lower allows it.
			int upper = (graphRect.Bottom - markAnchor.Y) - markNoteSize.Height;
			int lower = graphRect.Top - markAnchor.Y;
			if (yPad > upper)
			{
				yPad = upper;
			}
			if (yPad < lower)
			{
				yPad = lower;
			}
			if (yPad > 250)
			{
				yPad = 250;
			}
			if (yPad < -250)
			{
				yPad = -250;
			}
		}

		/// <summary>
		/// 吹き出し四角のパディング付きの履歴左端時刻
		/// </summary>
		protected long leftPadDataNo;

		/// <summary>
		/// 吹き出し四角のパディング付きの履歴右端時刻
		/// </summary>
		protected long rightPadDataNo;

		/// <summary>
		/// 吹き出し矩形
		/// </summary>
		protected Rectangle rcNote;

		/// <summary>
		/// 以前のマウスイベント描画ウィンドウ上の位置情報
		/// </summary>
		private static Point preMousePos;

		/// <summary>
		/// マーク位置が変更されたか
		/// </summary>
		protected bool positionChanged;

		/// <summary>
		/// 波形番号
		/// </summary>
		protected int waveNo;

		/// <summary>
		/// マーク吹き出しのX座標のキャプション用パディング
		/// </summary>
		protected int xPad;

		/// <summary>
		/// マーク吹き出しのY座標のキャプション用パディング
		/// </summary>
		protected int yPad;

		/// <summary>
		/// マーク吹き出しの表示文字列
		/// </summary>
		protected string showText;

		/// <summary>
		/// チャンネル番号を表示するかどうか
		/// </summary>
		protected bool showChNo;

		/// <summary>
		/// チャンネル名称を表示するかどうか
		/// </summary>
		protected bool showChName;

		/// <summary>
		/// 値を表示するかどうか
		/// </summary>
		protected bool showValue;

		/// <summary>
		/// 時刻を表示するかどうか
		/// </summary>
		protected bool showTime;
	}
}
