#define ERROR

using System.Collections.Generic;
using MelviRix.Data.Core;

namespace MelviRix.Graph.Trend
{
	/// <summary>
	/// マークのメモリデータと操作を管理するクラス内部処理用
	/// </summary>
	public class MarkDataManager
	{
		/// <summary>
		/// Records are keyed and ordered by mark number, so range queries return them in
		/// mark-number order, not data order.
		/// </summary>
		private SortedDictionary<int, MarkData> marks;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MarkDataManager()
		{
			this.marks = new SortedDictionary<int, MarkData>();
		}

		/// <summary>
		/// 保持しているマークの数を返す
		/// </summary>
		/// <returns></returns>
		public int GetMarkNum()
		{
			return this.marks.Count;
		}

		/// <summary>
		/// 引数で指定した番号のマークを返す
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		/// <returns></returns>
		public MarkData GetMark(int markNo)
		{
			MarkData mk = null;
			// Returns null for an unknown number rather than throwing.
			if (marks.ContainsKey(markNo))
			{
				mk = marks[markNo];
			}

			return mk;
		}

		/// <summary>
		/// 引数で指定した範囲内のマークを返す
		/// </summary>
		/// <param name="startDataNo">開始番号</param>
		/// <param name="endDataNo">終了番号</param>
		/// <returns></returns>
		public List<MarkData> GetMark(long startDataNo, long endDataNo)
		{
			var tList = new List<MarkData>();
			foreach (int key in marks.Keys)
			{
				MarkData mk = marks[key];
				// Inclusive at both ends; an empty list comes back when nothing matches.
				if (mk.DataNo >= startDataNo && mk.DataNo <= endDataNo)
				{
					tList.Add(mk);
				}
			}

			return tList;
		}

		/// <summary>
		/// マークを追加する
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		/// <param name="group">グループ番号</param>
		/// <param name="no">データ番号</param>
		/// <param name="label">マークとともに表示する文字列</param>
		/// <returns></returns>
		public MarkData AppendMark(int markNo, int group, long no, string label)
		{
			long pattern = MarkBase.MakeGroupPattern(group);

			return this.AppendMark(markNo, pattern, no, label);
		}

		/// <summary>
		/// マークを追加する
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		/// <param name="groupPattern">グループNo が立つビットの場所のみ 1 が立つそういうやつ</param>
		/// <param name="no">データ番号</param>
		/// <param name="label">マークとともに表示する文字列</param>
		/// <returns></returns>
		public MarkData AppendMark(int markNo, long groupPattern, long no, string label)
		{
			MarkData mk = new MarkData(markNo, groupPattern, no, label);
			// A duplicate mark number keeps the stored record; the new record is still returned
			// but is never stored.
			if (!this.marks.ContainsKey(markNo))
			{
				this.marks.Add(markNo, mk);
			}
			return mk;
		}

		/// <summary>
		/// グループ番号と範囲に従ってマークを削除する
		/// </summary>
		/// <param name="group">グループ番号</param>
		/// <param name="start">開始番号</param>
		/// <param name="end">終了番号</param>
		public void DeleteMark(int group, long start, long end)
		{
			var tList = new List<MarkData>();
			// Matches are collected first and deleted afterwards, because removing from a
			// SortedDictionary while enumerating its keys would throw.
			foreach (int key in this.marks.Keys)
			{
				MarkData mk = this.marks[key];
				// A negative group means every group; otherwise a mark matches when any bit of its
				// group pattern overlaps the group's pattern.
				if (group < 0)
				{  // すべてのグループ
					if (mk.DataNo >= start && mk.DataNo <= end)
					{
						tList.Add(mk);
					}
				}
				else
				{  // 指定したグループ
					long groupPattern = MarkBase.MakeGroupPattern(group);
					if ((mk.Group & groupPattern) != 0 && mk.DataNo >= start && mk.DataNo <= end)
					{
						tList.Add(mk);
					}
				}
			}
			foreach(var item in tList)
			{
				// Locked marks survive this delete, because the single-mark overload skips them.
				DeleteMark(item);
			}
		}

		/// <summary>
		/// 引数で指定したマークを削除する
		/// </summary>
		/// <param name="mark">マーク</param>
		public void DeleteMark(MarkData mark)
		{
			// A mark whose label reports as locked is never removed here, and the call does
			// nothing.
			if (mark != null && marks.ContainsKey(mark.MarkNo) && !DataMarkHelper.IsMarkLocked(mark.Label))
			{
				this.marks.Remove(mark.MarkNo);
			}
		}

		/// <summary>
		/// 引数で指定したマーク番号のマークを削除する
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		public void DeleteMark(int markNo)
		{
			// Same lock rule as the overload above, applied by mark number.
			if (marks.ContainsKey(markNo) && !DataMarkHelper.IsMarkLocked(marks[markNo].Label))
			{
				this.marks.Remove(markNo);
			}
		}

		/// <summary>
		/// すべてのマークを削除する
		/// </summary>
		public void DeleteAll()
		{
			// Clears locked marks too, unlike the single-mark and range deletes.
			this.marks.Clear();
		}

		/// <summary>
		/// 引数で指定したマークの値を更新する
		/// </summary>
		/// <param name="mark">マーク</param>
		/// <param name="dataNo">データ番号</param>
		/// <param name="param">パラメータ</param>
		public void UpdateMark(MarkBase mark, long dataNo, string param)
		{
			// メモリのマークの情報も更新
			if (this.marks.ContainsKey(mark.MarkNo))
			{
				// The record is replaced because MarkData cannot be changed; an unknown mark
				// number is ignored and never added.
				this.marks[mark.MarkNo] = new MarkData(mark.MarkNo, mark.Group, dataNo, param);
			}
		}
	}
}
