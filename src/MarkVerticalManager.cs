#define ERROR

using System;
using System.Collections.Generic;
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;

namespace MelviRix.Graph.Trend
{
	/// <summary>
	/// 垂直マーク・マネージャ
	///  グラフ上のすべてのマークの操作を行う
	/// </summary>
	public class MarkVerticalManager : GraphGroup
	{
		/// <summary>
		/// データプロバイダ
		/// </summary>
		protected IDataProvider provider;

		/// <summary>
		/// 選択されているマーク
		/// </summary>
		public MarkVertical SelectedMark { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="parent">親</param>
		/// <param name="x">x座標</param>
		/// <param name="y">y座標</param>
		/// <param name="width">幅</param>
		/// <param name="height">高さ</param>
		public MarkVerticalManager(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0) : base(parent, x, y, width, height)
		{
			this.provider = null;
			this.SelectedMark = null;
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
		/// 画面表示位置に新規にマークを追加する
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		/// <param name="group">グループ番号</param>
		/// <param name="no">データ番号</param>
		/// <param name="note">マークに対応づける情報</param>
		public virtual void AppendMark(int markNo, long group, long no, string note)
		{
			// The new mark attaches itself to this manager through the parent argument; nothing is
			// added to children here.
			var item = new MarkVertical(this, markNo, group, no, note, provider);
			item.Activated += this.OnActivated;
			item.ValueChanged += this.OnValueChanged;
			// Context requests are forwarded through this manager's own ContextActivated, read
			// when the mark raises it, so a handler set later still receives them.
			item.ContextActivated = (sender, args) => { if (ContextActivated != null) ContextActivated(sender, args); };
			// The mark takes the manager's current print and scale settings so it draws at the
			// same scale as its siblings.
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
			// children can be null before any mark is added, so a clear with nothing to remove is
			// skipped.
			if (this.children != null)
			{
				// Only the drawn marks go; any MarkDataManager records stay, so marks can be
				// rebuilt from them.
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
			// Matches are gathered first and removed afterwards, because removing from children
			// while enumerating it would break the foreach.
			var list = new List<GraphObj>();
			if (this.children != null)
			{
				// The foreach cast assumes every child is a MarkVertical; any other child type
				// throws InvalidCastException.
				foreach (MarkVertical item in this.children)
				{
					// Both ends are inclusive: start 100 and end 200 remove marks at 100 and 200.
					if (item.DataNo >= start && item.DataNo <= end)
					{
						list.Add(item);
					}
				}
				foreach (MarkVertical item in list)
				{
					DeleteMark(item);
				}
			}
		}

		/// <summary>
		/// 引数で指定したマークを削除
		/// </summary>
		/// <param name="mark">垂直マーク</param>
		public void DeleteMark(MarkVertical mark)
		{
			if (mark != null)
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
			(this.parent.parent as TrendGraph).XAxis.GetDrawArea(out start, out end);
		}

		/// <summary>
		/// マークを取得する
		/// </summary>
		/// <param name="no">取得したいマーク番号</param>
		/// <returns></returns>
		public MarkVertical GetMark(int no)
		{
			return (this as GraphObj).GetChild(no, typeof(MarkVertical)) as MarkVertical;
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

				foreach (MarkVertical item in this.children)
				{
					// Marks outside the visible range are skipped; a hidden mark is skipped even
					// when in range.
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
				// The first child that reports a hit wins, so with overlapping marks the earliest
				// added one is selected.
				foreach (MarkVertical item in this.children)
				{
					if (item.IsSelected(point, visible, enable))
					{
						// SelectedMark keeps its last value when nothing is hit; it is only
						// replaced by a new hit.
						this.SelectedMark = item;
						ret = true;
						break;
					}
				}
			}

			return ret;
		}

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
