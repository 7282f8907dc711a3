/*
 * Holds AlarmGroups addressed by number and sits at the bottom of its parent. Draw and the ranged
 * DrawPrivate paint children from last to first, but hold back the child at activeNo and draw it
 * last so it ends up on top. Arrange lays out the children before itself because ArrangePrivate
 * sizes the screen from them. The per-number setters do nothing when no group is found.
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
	/// アラーム線スクリーンクラス
	/// </summary>
	public class AlarmScreen : GraphGroup
	{
		/// <summary>
		/// If this matches no visible child, every visible child is drawn in reverse order with
		/// none held back.
		/// </summary>
		private int	activeNo = 0;				// アクティブページ番号

		public AlarmScreen(GraphObj parent = null, int x=0, int y=0, int width=0, int height=0, int borderWidth = 1, FillMode fillMode = FillMode.ALTERNATING) : base(parent, x, y, width, height, borderWidth, fillMode) {
		}

		/// <summary>
		/// グラフィックを表示する
		/// </summary>
		public override void Draw(Object dc)
		{
			if (Visible == false) {
				return;
			}

			// クリッピング矩形を取得
			System.Drawing.Rectangle clipRect;
			GetClipRect(out clipRect);
			// An empty clip skips the children as well.
			if(clipRect.IsEmpty)
				return;

			DrawIF.SaveState(dc);
			DrawIF.Clip(dc, clipRect);

			// 親（自分）オブジェクトの表示
			DrawPrivate(dc);

			// State is restored before the children draw, so this clip applies only to this
			// object's own drawing.
			DrawIF.RestoreState(dc);

			// 子のグラフオブジェクトの表示
			if(children != null)
			{
				GraphObj actObj = null;
				for(int i = children.Count-1; i >= 0; i--)
				{
					GraphObj g = children[i];
					if (g.Visible == false) {
						continue;
					}

					if (i != activeNo) {
						g.Draw(dc);
					}
					else {
						actObj = g;
					}
				}

				if (actObj != null) {
					actObj.Draw(dc);
				}
			}
		}

		/// <summary>
		/// グラフィックを表示する
		/// </summary>
		public override void DrawPrivate(Object dc)
		{
		}

		/// <summary>
		/// オブジェクトのレイアウトを変更する
		/// </summary>
		public override void Arrange()
		{
			// When disabled, neither the children nor this object are laid out.
			if(Enable)
			{
				// 子のレイアウトを変更
				if(children != null)
				{
					foreach(GraphObj go in children)
					{
						go.Arrange();
					}
				}

				// 自分のレイアウトを変更
				ArrangePrivate();
			}
		}

		/// <summary>
		/// オブジェクトのレイアウトを変更する
		/// </summary>
		public override void ArrangePrivate()
		{
			// 大きさを有効なものにする
			int w = 0;
			// The size is the largest child width and the largest child height: children of 800x12
			// and 600x12 give 800x12, and no children give 0x0.
			int h = 0;
			foreach (GraphObj g in children) {
				if (g.Width > w) {
					w = g.Width;
				}
				if (g.Height > h) {
					h = g.Height;
				}
			}
			Width = w;
			Height = h;

			X = 0;
			// Aligns this object's bottom edge with the parent's bottom.
			Y = parent.Height - Height;
		}

		/// <summary>
		/// クリッピング矩形を取得する
		/// </summary>
		public override void GetClipRect(out System.Drawing.Rectangle rect)
		{
			parent.GetClipRect(out rect);
		}

		// アクティブページ番号をセットする
		public void SetActiveNo(int no) {
			this.activeNo = no;
		}

		// アラーム線グループのチャンネルをセットする
		public void SetChannel(int no, IChannel channel) {
			AlarmGroup ag = (AlarmGroup)GetChild(no, typeof(AlarmGroup));
			if (ag != null) {
				ag.SetChannel(channel);
			}
		}

		// アラーム線グループの色をセットする
		public void SetColor(int no, PColor color) {
			AlarmGroup ag = (AlarmGroup)GetChild(no, typeof(AlarmGroup));
			if (ag != null) {
				ag.SetColor(color);
			}
		}

		// アラーム線グループを表示・非表示にする
		public void SetVisible(int no, bool visible) {
			AlarmGroup ag = (AlarmGroup)GetChild(no, typeof(AlarmGroup));
			if (ag != null) {
				ag.Visible = visible;
			}
		}

		// アラーム線グループのアラーム線の高さをセットする
		public void SetAlarmHeight(int height) {
			foreach (GraphObj g in children) {
				// Casts every child, so all children must be AlarmGroup.
				AlarmGroup ag = (AlarmGroup)g;
				ag.SetAlarmHeight(height);
			}
		}

		// アラーム線グループの表示
		public void DrawPrivate(Object dc, long start, long end) {
			AlarmGroup actGroup = null;
			// Unlike Draw, no clipping is set here.
			for (int i = children.Count - 1; i >= 0; i--)
			{
				AlarmGroup ag = children[i] as AlarmGroup;
				if (ag.Visible == false)
				{
					continue;
				}
				if (i != activeNo)
				{
					ag.DrawPrivate(dc, start, end);
				}
				else
				{
					actGroup = ag;
				}
			}
			if (actGroup != null)
			{
				actGroup.DrawPrivate(dc, start, end);
			}
		}
	}
}
