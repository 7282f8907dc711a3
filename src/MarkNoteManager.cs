using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;
using System.Collections.Generic;
using System.Drawing;

namespace MelviRix.Graph.Trend
{
    /// <summary>
    /// マークノート管理クラス
    /// </summary>
    public class MarkNoteManager : GraphGroup
    {
        /// <summary>
        /// データプロパイダ
        /// </summary>
        protected IDataProvider provider;

        public MarkNote SelectedMark { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public MarkNoteManager(GraphObj parent = null, int x = 0, int y = 0, int width = 0, int height = 0) : base(parent, x, y, width, height)
        {
            provider = null;
            SelectedMark = null;
        }

        /// <summary>
        /// 内部変数のセットアップを行う
        /// </summary>
        /// <param name="provider">データプロパイダ</param>
        public void Setup(IDataProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// マークノートの追加
        /// </summary>
        /// <param name="markNo">マーク番号</param>
        /// <param name="group">グループ</param>
        /// <param name="no">基準位置データ番号</param>
        /// <param name="note">マークノート文字列</param>
        public virtual void AppendMark(int markNo, long group, long no, string note)
        {
            // The new mark is never added to a list here; it joins this manager through the parent
            // argument, so it is assumed to land in children, which Draw, IsSelected and
            // DeleteMark walk.
            MarkNote mark = new MarkNote(this, markNo, group, no, note, provider);
            mark.Activated += OnActivated;
            mark.ValueChanged += OnValueChanged;
            // Context events from each mark are forwarded through this manager, so listeners
            // subscribe once here rather than on every mark.
            mark.ContextActivated = (object sender, System.EventArgs args) =>
            {
                ContextActivated?.Invoke(sender, args);
            };
            // A new mark takes the manager's current print state and scales, so marks added after
            // a scale change still draw at the same size.
            mark.SetScale(isPrint, xScale, yScale);
        }

        public void AppendMark(MarkData mkdata)
        {
            AppendMark(mkdata.MarkNo, mkdata.Group, mkdata.DataNo, mkdata.Label);
        }

        /// <summary>
        /// マークノートを全て削除
        /// </summary>
        public void DeleteAll()
        {
            if (this.children != null)
            {
                this.children.Clear();
            }
        }

        /// <summary>
        /// マークノートを範囲指定で削除
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void DeleteMark(long start, long end)
        {
            // Matches are gathered first and removed afterwards, because removing from children
            // while the foreach is enumerating it would throw.
            List<GraphObj> remMarks = new List<GraphObj>();

            if (this.children != null)
            {
                foreach (MarkNote mark in children)
                {
                    // Both bounds are inclusive: with start 10 and end 20, marks at 10 and 20 are
                    // both deleted.
                    if (mark.DataNo >= start && mark.DataNo <= end)
                    {
                        remMarks.Add(mark);
                    }
                }
                foreach (MarkNote mark in remMarks)
                {
                    this.DeleteMark(mark);
                }
            }
        }

        /// <summary>
        /// マークの削除
        /// </summary>
        /// <param name="mark">マーク</param>
        public void DeleteMark(MarkNote mark)
        {
            if (mark != null)
            {
                this.RemoveGraph(mark);
            }
        }

        /// <summary>
        /// 描画領域の開始終了データ番号を取得
        /// </summary>
        /// <param name="start">開始データ番号</param>
        /// <param name="end">最終データ番号</param>
        public void GetDrawArea(out long start, out long end)
        {
            // This assumes the grandparent is a TrendGraph; any other layout gives null and the
            // next line throws.
            TrendGraph parent = this.parent.parent as TrendGraph;
            parent.XAxis.GetDrawArea(out start, out end);
        }

        /// <summary>
        /// マークを取得
        /// </summary>
        /// <param name="no">マーク番号</param>
        /// <returns></returns>
        public MarkNote GetMark(int no)
        {
            return GetChild(no, typeof(MarkNote)) as MarkNote;
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="dc">デバイスコンテキスト</param>
        public override void Draw(object dc)
        {
            this.DrawPrivate(dc);
            if (children != null)
            {
                long end, start;
                GetDrawArea(out start, out end);
                foreach (MarkNote child in children)
                {
                    //描画
                    if (child.Visible)
                    {
                        // A mark whose two pad numbers are equal is always drawn; otherwise it is
                        // drawn when its pad range or its own data number meets the visible range.
                        if (child.RightPadDataNo == child.LeftPadDataNo ||
                            (child.RightPadDataNo >= start && child.LeftPadDataNo <= end) ||
                            (child.DataNo >= start && child.DataNo <= end))
                        {
                            child.Draw(dc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 描画（下位行はなし）
        /// </summary>
        /// <param name="dc">デバイスコンテキスト</param>
        public override void DrawPrivate(object dc)
        {
        }

        /// <summary>
        /// 選択判定
        /// </summary>
        /// <param name="point">座標</param>
        /// <param name="visible">可視化属性による選択判定の有無</param>
        /// <param name="enable">有効化属性による選択判定の有無</param>
        /// <returns>true＝自身が選択された、false＝自身は選択されていない</returns>
        public override bool IsSelected(Point point, bool visible, bool enable)
        {
            bool act = false;
            Point orgPoint = new Point(0, 0);
            this.GetOrigin(ref orgPoint);
            // The point is shifted by this manager's origin before the marks test it, so the marks
            // work in the same coordinates.
            point.Offset(orgPoint);

            if (this.children != null)
            {
                // The first mark that the mode allows and that hits wins. SelectedMark is never
                // cleared on a miss, so it keeps the last hit.
                foreach (MarkNote child in children)
                {
                    if (child.CheckMode(visible, enable) && child.IsPtInNote(point))
                    {
                        this.SelectedMark = child;
                        act = true;
                        break;
                    }
                }
            }
            return act;
        }

        protected void OnActivated(object sender, System.EventArgs args)
        {
            this.Activated?.Invoke(sender, args);
        }

        protected void OnValueChanged(object sender, System.EventArgs args)
        {
            this.ValueChanged?.Invoke(sender, args);
        }
    }
}
