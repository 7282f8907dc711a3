/*
 * Holds four Alarm bands, one per alarm bit 0 to 3, that share one axis and channel, and stacks
 * them top to bottom. AddAlarm creates the bands. SetChannel and SetColor cast every child to
 * Alarm, so all children must be Alarm. Only the ranged DrawPrivate draws anything; the plain one
 * is empty.
 */
using System;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;
using MelviRix.Graph.Core;
using MelviRix.Graph.Core.UI;
using MelviRix.Data.Core;

namespace MelviRix.Graph.Trend
{
	// ###########################################
	/// <summary>
	/// <para>アラーム線グループクラス</para>
	/// <para>アラーム線グループは、アラームデータと対になる。</para>
	/// <para>アラームデータが複数の状態を持つ場合、複数のアラーム線をグループにして表す。</para>
	/// </summary>
	public class AlarmGroup : GraphGroup {
		private const int			alarmLevelNum = 4;
		/// <summary>
		/// Band height in pixels. SetScale resets it to YS(3), replacing any value set by
		/// SetAlarmHeight.
		/// </summary>
		private int					alarmHeight = 3;

		public AlarmGroup(GraphObj parent = null, int x=0, int y=0, int width=0, int height=0, int borderWidth = 1, FillMode fillMode = FillMode.ALTERNATING) : base(parent, x, y, width, height, borderWidth, fillMode) {
		}

		/// <summary>
		/// オブジェクトのレイアウトを変更する
		/// </summary>
		public override void ArrangePrivate()
		{
			// Needs a Scroll ancestor; the group takes that ancestor's virtual width.
			Scroll parentObj = this.GetParent(typeof(Scroll)) as Scroll;
			Width = (int)parentObj.vsizeX;
			X = 0;
			Y = 0;

			// 子を整列
			int sy = 0;
			// Four bands of height 3 get Y values of 0, 3, 6 and 9, and the group's Height becomes
			// 12.
			for (int i = 0; i < children.Count; i++) {
				GraphObj child = children[i];
				int lineHeight = alarmHeight;

				child.X = 0;
				child.Y = sy;
				child.Width = Width;
				child.Height = lineHeight;
				sy += child.Height;
			}

			Height = sy;
		}

		/// <summary>
		/// グラフィックを表示する
		/// </summary>
		public override void DrawPrivate(Object dc)
		{
		}

		/// <summary>
		/// クリッピング矩形を取得する
		/// </summary>
		public override void GetClipRect(out System.Drawing.Rectangle rect)
		{
			parent.GetClipRect(out rect);
		}

		public override void SetScale(bool print, double xScale, double yScale) {
			base.SetScale(print, xScale, yScale);

			alarmHeight = YS(3);
		}

		// アラーム線を１つ追加する
		// 引数から、アラーム線とXジッタ軸との関連を作る
		public void AddAlarm(TrendAxis xAxis) {
			for (int i = 0; i < alarmLevelNum; i++)
			{
				new Alarm(this, 0, 0, 0, 0, xAxis, i);
			}
		}

		// チャンネルをセットする
		public void SetChannel(IChannel channel) {
			foreach (GraphObj obj in children) {
				((Alarm)obj).SetChannel(channel);
			}
		}

		// 色をセットする
		public void SetColor(PColor color) {
			foreach (GraphObj obj in children) {
				((Alarm)obj).ForeColor = color;
			}
		}

		// アラーム線の高さをセットする
		public void SetAlarmHeight(int height) {
			// Takes effect at the next ArrangePrivate.
			alarmHeight = height;
		}

		/// <summary>
		/// グラフィックを表示する
		/// </summary>
		public void DrawPrivate(Object dc, long start, long end)
		{
			// 子のグラフオブジェクトの表示
			if(children != null)
			{
				for(int i = 0; i < children.Count; i++) {
					// Hidden bands are skipped; the rest draw in child order.
					Alarm at = children[i] as Alarm;
					if (!at.Visible) {
						continue;
					}
					at.DrawPrivate(dc, start, end);
				}
			}
		}
	}
}
