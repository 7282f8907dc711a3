/*
 * Draws one alarm band: the runs of samples whose alarm byte has bit `level` set, shown along a
 * trend X axis. DrawPrivate(dc) takes the visible sample range from xAxis and draws a one-pixel
 * baseline across the enclosing TrendScreen. It then trims the range to samples the channel has
 * already recorded and fills one rectangle per run of consecutive alarmed samples or sample
 * blocks. With no channel the next number is 0, so a range starting at 0 or later draws only the
 * baseline.
 */
using System;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Core;
using MelviRix.Data.Core;

namespace MelviRix.Graph.Trend
{
	// ###########################################
	/// <summary>
	/// アラーム線クラス
	/// </summary>
	public class Alarm : GraphObj
	{
		protected TrendAxis		xAxis;				// 関連エリア（X軸）
		protected IChannel		channel = null;
		/// <summary>
		/// Bit index tested in the alarm byte; for example, level 2 gives the mask 4.
		/// </summary>
		protected int			level;
		/// <summary>
		/// Lets one band draw at a time.
		/// </summary>
		private System.Threading.SemaphoreSlim	semaphore_ = new System.Threading.SemaphoreSlim(1, 1);

		public Alarm(GraphObj parent = null, int x=0, int y=0, int width=0, int height=0, TrendAxis xAxis = null, int level = 0) : base(parent, x, y, width, height)
		{
			this.xAxis = xAxis;
			this.channel = null;
			this.level = level;
		}

		/// <summary>
		/// グラフィックを表示する
		/// </summary>
		public override void DrawPrivate(Object dc)
		{
			long start, end;
			// Needs xAxis to be set; the ranged overload checks for a null axis itself.
			GetDrawArea(out start, out end);
			DrawPrivate(dc, start, end);
		}

		/// <summary>
		/// クリッピング矩形を取得する
		/// </summary>
		public override void GetClipRect(out System.Drawing.Rectangle rect)
		{
			parent.GetClipRect(out rect);
		}

		// チャンネルをセットする
		public void SetChannel(IChannel channel) {
			this.channel = channel;
		}

		/// <summary>
		/// グラフィックを表示する
		/// </summary>
		public virtual void DrawPrivate(Object dc, long start, long end)
		{
			// The baseline keeps this band's top but takes the screen's X and width and a height
			// of 1. It is drawn before any range checks, so it shows even when there is no data.
			System.Drawing.Rectangle r = new System.Drawing.Rectangle();
			GetLocation(ref r);

			// アラーム線を引く
			TrendScreen screen = (TrendScreen)GetParent(typeof(TrendScreen));
			System.Drawing.Rectangle sL = new System.Drawing.Rectangle();
			screen.GetLocation(ref sL);
			r.X = sL.X;
			r.Width = sL.Width;
			r.Height = 1;
			DrawIF.FillRectangle(dc, screen.ForeColor, r);



			// Only recorded samples are drawn. With next at 100, a range of 90..120 becomes
			// 90..99, and a range starting at 100 stops here.
			long next = GetNextNo();
			if (start >= next) {
				return;
			} else if (end >= next) {
				end = next - 1;
			}
			if (start > end) {
				return;
			}

			// アラーム部

			semaphore_.Wait();
			if (xAxis != null) {
				long lineData = xAxis.DataPerLine;
				System.Drawing.Rectangle pL = new System.Drawing.Rectangle();
				GetParent(typeof(TrendGraph)).GetLocation(ref pL);
				// The band runs from just below the baseline down to r.Top + Height; pL.Left
				// shifts axis X values into drawing coordinates.
				int sY = r.Top + 1;
				int eY = r.Top + Height;

				long startNo = -1;
				long endNo = startNo;
				if (lineData <= 1) {
					bool alarmed = false;
					for (long i = start; i <= end; i++) {
						bool b = GetAlarm(i);
						if (b)
						{
							if (alarmed == false)
							{
								alarmed = true;
								startNo = i;
							}
							endNo = i;
						}
						// A run closes on the first non-alarmed sample or at the range end. For
						// example, if samples 5..8 are alarmed and 9 is not, the rectangle for
						// 5..8 is filled at i = 9.
						if ((!b || i == end) && alarmed == true)
						{
							alarmed = false;
							int sX = GetDrawStartX(startNo) + pL.Left;
							int eX = GetDrawEndX(endNo) + pL.Left + 1;
							System.Drawing.Rectangle rect = new System.Drawing.Rectangle(sX, sY, eX - sX, eY - sY);
							DrawIF.FillRectangle(dc, ForeColor, rect);
						}
					}
				} else {
					bool alarmed = false;
					// With lineData 10 and start 0, the blocks are 0..9, 10..19 and so on, each
					// tested as one unit; the last block may reach past end.
					for (long i = start; i <= end; i+=lineData) {
						bool b = GetAlarm(i, i+lineData-1);
						if (b) {
							if (alarmed == false) {
								alarmed = true;
								startNo = i;
							}
							endNo = i + lineData - 1;
						}
						if ((!b || i + lineData > end) && alarmed == true) {
							alarmed = false;
							int sX = GetDrawStartX(startNo) + pL.Left;
							int eX = GetDrawEndX(endNo) + pL.Left + 1;
							System.Drawing.Rectangle rect = new System.Drawing.Rectangle(sX, sY, eX - sX, eY - sY);
							DrawIF.FillRectangle(dc, ForeColor, rect);
						}
					}
				}
			}
			semaphore_.Release();
		}

		private bool GetAlarm(long no) {
			byte info;

			channel.GetAlarm(no, out info);
			return (info & (1 << level)) > 0;
		}

		private bool GetAlarm(long start, long end) {
			double min = 0;
			double max = 0;
			DataStatus st = DataStatus.Gap;
			byte alarminfo = 0;

			channel.GetMinMax(start, end, out min, out max, out st, out alarminfo);
			return (alarminfo & (1 << level)) > 0;
		}

		private void GetDrawArea(out long start, out long end) {
			xAxis.GetDrawArea(out start, out end);
		}

		// 次に追加するデータ番号を取得
		private long GetNextNo() {
			long no = 0;
			if (channel != null) {
				no = channel.GetNextNo();
			}
			return no;
		}

		// X軸のある番号の描画開始位置をドットで返す
		// （開始ドット＝番号が指している範囲の中間点）
		private int GetDrawStartX(long no) {
			// The band starts halfway between this sample and the one before it: x 40 for no - 1
			// and 50 for no give 45. GetDrawEndX does the same with the next sample.
			DataStatus st = DataStatus.NotFound;
			int nextX = xAxis.GetX(no, ref st);
			int x = xAxis.GetX(no - 1, ref st);
			return (nextX + x) / 2;
		}

		// X軸のある番号の描画終了位置をドットで返す
		// （終了ドット＝番号が指している範囲の中間点）
		private int GetDrawEndX(long no) {
			DataStatus st = DataStatus.NotFound;
			int x = xAxis.GetX(no, ref st);
			int nextX = xAxis.GetX(no + 1, ref st);
			return (x + nextX) / 2;
		}
	}
}
