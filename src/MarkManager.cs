#define ERROR

using System;
using System.Collections.Generic;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using MelviRix.Platform.Drawer;

namespace MelviRix.Graph.Trend
{
	/// <summary>
	/// ラインマーク・マネージャ
	///  グラフ上のすべてのマークの操作を行う
	/// </summary>
	public class MarkManager : GraphGroup
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="parent">親</param>
		/// <param name="x">x座標</param>
		/// <param name="y">y座標</param>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		public MarkManager(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0) : base(parent, x, y, width, height)
		{
			// provider stays null until Setup is called, and marks created before that get a null
			// provider.
			group = 0;
			provider = null;
		}

		/// <summary>
		/// グラフ描画
		/// </summary>
		/// <param name="dc">デバイスコンテキスト</param>
		public override void Draw(object dc)
		{
			// 自身を描画
			this.DrawPrivate(dc);

			// 子を描画
			if (this.children != null)
			{
				// The visible data range is fetched once per draw, not once per mark.
				long start, end;
				// 描画領域を取得
				this.GetDrawArea(out start, out end);

				// The foreach cast assumes every child is a Mark; any other child type throws
				// InvalidCastException.
				foreach (Mark item in this.children)
				{
					// Marks outside the visible range or hidden are skipped.
					if (item.Visible && item.DataNo >= start && item.DataNo <= end)
					{
						item.Draw(dc);
					}
				}
			}
		}

		/// <summary>
		/// グラフ描画
		/// </summary>
		/// <param name="dc">デバイスコンテキスト</param>
		public override void DrawPrivate(object dc)
		{
			// マネージャ自体は描画しない
		}

		/// <summary>
		/// グラフ消去
		/// </summary>
		public override void Erase(object dc)
		{
			// An empty rectangle means there is nothing to erase.
			if (!this.Rect.IsEmpty)
			{
				// State is saved before clipping so the clip does not leak into later drawing.
				DrawIF.SaveState(dc);
				Clip(dc);
				Rectangle rect = Rectangle.Empty;
				GetLocation(ref rect);
				// The manager's area is filled with the background colour, which wipes out every
				// mark drawn in it.
				DrawIF.FillRectangle(dc, GetBackground(), rect);
				DrawIF.RestoreState(dc);
			}
		}

		/// <summary>
		/// マウス動作
		/// </summary>
		/// <param name="point">描画ウィンドウ上のマウスの座標</param>
		/// <param name="visible">可視性の状態</param>
		/// <param name="enable">有効性の状態</param>
		/// <returns></returns>
		public override bool IsSelected(Point point, bool visible, bool enable)
		{
			bool ret = false;

			if (this.children != null)
			{
				// The first hit ends the search; unlike the other managers no selection is stored.
				foreach (Mark item in this.children)
				{
					if (item.IsSelected(point, visible, enable))
					{
						ret = true;
						break;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// データに必要な情報を設定
		/// </summary>
		/// <param name="provider">データを提供するプロバイダへの参照</param>
		public void Setup(IDataProvider provider)
		{
			this.provider = provider;
		}

		/// <summary>
		/// マウスカーソルのY軸延長線を引く
		/// </summary>
		/// <param name="dc">device context</param>
		/// <param name="startY">開始Y位置</param>
		/// <param name="endY">終了Y位置</param>
		public void DrawMarkLines(object dc, int startY, int endY)
		{
			if (this.children != null)
			{
				long start, end;
				// 描画領域を取得
				this.GetDrawArea(out start, out end);

				// Only visible marks inside the visible data range get a line.
				foreach (Mark item in this.children)
				{
					if (item.Visible && item.DataNo >= start && item.DataNo <= end)
					{
						Point point;
						DataStatus status;
						item.GetPosition(out point, out status);
						// A line is drawn only when the mark position status is Normal.
						if (status == DataStatus.Normal)
						{
							// The line spans only from startY to endY, so the caller picks how
							// much of the vertical it covers.
							DrawIF.DrawLine(dc, new Point(point.X, startY), new Point(point.X, endY), MarkBase.MarkColor);
						}
					}
				}
			}
		}

		/// <summary>
		/// 画面表示位置に新規にマークを追加する
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		/// <param name="group">グループ番号</param>
		/// <param name="no">データ番号</param>
		/// <param name="label">マークとともに表示する文字列</param>
		public void AppendMark(int markNo, int group, long no, string label)
		{
			// The group number is turned into a single-bit pattern before the pattern overload is
			// called.
			long pattern = MarkBase.MakeGroupPattern(group);
			AppendMark(markNo, pattern, no, label);
		}

		/// <summary>
		/// 画面表示位置に新規にマークを追加する
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		/// <param name="groupPattern">グループNo が立つビットの場所のみ 1 が立つそういうやつ</param>
		/// <param name="no">データ番号</param>
		/// <param name="label">マークとともに表示する文字列</param>
		public virtual void AppendMark(int markNo, long groupPattern, long no, string label)
		{
			// The new mark attaches itself to this manager through the parent argument; nothing is
			// added to children here.
			var item = new Mark(this, markNo, groupPattern, no, label, provider);
			item.Activated += this.OnActivated;
			item.ValueChanged += this.OnValueChanged;
			// Context requests are forwarded through this manager's ContextActivated, read at
			// raise time.
			item.ContextActivated = (sender, args) => { if (ContextActivated != null) ContextActivated(sender, args); };
			// The mark takes the current print and scale settings so it matches its siblings.
			item.SetScale(isPrint, xScale, yScale);
		}

		/// <summary>
		/// 画面表示位置に新規にマークを追加する
		/// </summary>
		/// <param name="mkdata">マーク出力用</param>
		public void AppendMark(MarkData mkdata)
		{
			this.AppendMark(mkdata.MarkNo, mkdata.Group, mkdata.DataNo, mkdata.Label);
		}

		/// <summary>
		/// すべてのマークを削除
		/// </summary>
		/// <remarks>
		/// マークデータは削除しない
		/// </remarks>
		public void DeleteAll()
		{
			if (this.children != null)
			{
				// Only the drawn marks go; any MarkDataManager records stay.
				this.children.Clear();
			}
		}

		/// <summary>
		/// 指定の範囲にあるマークを削除
		/// </summary>
		/// <param name="start">開始番号</param>
		/// <param name="end">終了番号</param>
		public void DeleteMark(long start, long end)
		{
			// Matches are collected first and removed afterwards, because removing while
			// enumerating children would break the foreach.
			var list = new List<GraphObj>();
			if (this.children != null)
			{
				foreach (Mark item in this.children)
				{
					// Inclusive at both ends; locked marks found here are kept by
					// DeleteMark(Mark).
					if (item.DataNo >= start && item.DataNo <= end)
					{
						list.Add(item);
					}
				}
				foreach (Mark item in list)
				{
					DeleteMark(item);
				}
			}
		}

		/// <summary>
		/// 引数で指定したマークを削除
		/// </summary>
		/// <param name="mark">マーク</param>
		public void DeleteMark(Mark mark)
		{
			// A mark whose data label reports as locked stays on the graph.
			if (mark != null && !DataMarkHelper.IsMarkLocked(mark.GetDataMark().label))
			{
				this.RemoveGraph(mark);
			}
		}

		/// <summary>
		/// 現在グラフ上に表示している波形の開始番号と終了番号の位置を取得する
		/// </summary>
		/// <param name="start">開始番号</param>
		/// <param name="end">終了番号</param>
		public void GetDrawArea(out long start, out long end)
		{
			(this.parent as TrendGraph).XAxis.GetDrawArea(out start, out end);
		}

		/// <summary>
		/// グループ番号を設定する
		/// </summary>
		/// <param name="group">グループ番号</param>
		public void SetGroup(int group)
		{
			// The group is stored even when no marks exist yet.
			this.group = group;
			
			if (this.children != null)
			{
				// 検査対象のグループが選択された場合、対象グループのマークを表示する
				long pattern = MarkBase.MakeGroupPattern(group);
				foreach (Mark item in this.children)
				{
					// Marks of the chosen group are shown, but marks outside it are never hidden
					// here, so earlier visibility carries over.
					if ((item.Group & pattern) != 0)
					{
						item.Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// マークを取得する
		/// </summary>
		/// <param name="no">取得したいマーク名</param>
		/// <returns></returns>
		public Mark GetMark(int no)
		{
			return (this as GraphObj).GetChild(no, typeof(Mark)) as Mark;
		}

		/// <summary>
		/// グループ番号
		/// </summary>
		protected int group;

		/// <summary>
		/// データプロバイダ
		/// </summary>
		protected IDataProvider provider;

		/// <summary>
		/// Activated Event発行
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="args">args</param>
		protected void OnActivated(object sender, EventArgs args)
		{
			if (Activated != null)
				Activated(sender, args);
		}

		/// <summary>
		/// ValueChanged Event発行
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="args">args</param>
		protected void OnValueChanged(object sender, EventArgs args)
		{
			if (ValueChanged != null)
				ValueChanged(sender, args);
		}
	}
}
