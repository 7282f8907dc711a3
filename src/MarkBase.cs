/*
 * Holds a mark's number, group mask, data number and label parameter, and turns them into DataMark
 * records. SetMark updates the position and label, reparses the label through the overridable
 * ParseParam and raises ValueChanged. MakeGroupPattern turns a group index into a bit mask.
 * MakeTimeString formats the elapsed time from the provider's origin to dataNo, choosing the unit
 * by size. The background colour and clip rectangle come from the parent.
 */
using System.Drawing;
using MelviRix.Data.Core;
using MelviRix.Graph.Core;
using MelviRix.Platform;

namespace MelviRix.Graph.Trend
{
    public class MarkBase : GraphObj
    {
        public long Group { get; protected set; }
        protected long dataNo;
        protected string label;

        public long DataNo
        {
            get { return dataNo; }
        }

        public string Param
        {
            get { return label; }
        }

        public int MarkNo { get; private set; }
        protected IDataProvider provider;
        private DataMark preDataMark = new DataMark { dataNo = -1 };

        /// <summary>
        /// Static, so changing it recolours every mark.
        /// </summary>
        public static PColor MarkColor = new PColor(0, 255, 0);

        public MarkBase(GraphObj parent, int markNo, long group, long dataNo, string label, IDataProvider provider)
            : base(parent, 0, 0, 0, 0)
        {
            MarkNo = markNo;
            Group = group;
            this.dataNo = dataNo;
            this.label = label;
            this.provider = provider;
            // ParseParam is virtual and is called from the base constructor, so an override runs
            // before the derived constructor's body.
            ParseParam(label);
        }

        public void SetMark(long dataNo, string label)
        {
            this.dataNo = dataNo;
            this.label = label;
            ParseParam(label);
            // Listeners are told of the change only after the new label has been parsed.
            ValueChanged?.Invoke(this, null);
        }

        public DataMark GetDataMark()
        {
            return MakeDataMark(MarkNo, Group, dataNo, label);
        }

        public static DataMark MakeDataMark(int markNo, long groupMask, long dataNo, string param)
        {
            var mark = new DataMark();

            mark.MarkNo = markNo;
            mark.groupMask = groupMask;
            mark.dataNo = dataNo;
            mark.label = param;

            return mark;
        }

        /// <summary>
        /// Groups 0 to 63 set one bit (group 3 gives 8), any negative group gives -1 with all bits
        /// set, and 64 or more gives 0.
        /// </summary>
        public static long MakeGroupPattern(int group)
        {
            long pattern = 0;
            if (group >= 0)
            {
                if (group < 64)
                {
                    pattern = 1L << group;
                }
            }
            else
            {
                pattern = -1;
            }

            return pattern;
        }

        public virtual string MakeTimeString()
        {
            string timeText = "";
            // dataTime is in seconds, e.g. 1800 numbers past the origin at an interval of 2 give
            // 3600, which is not above 3600 and so prints 60.00min. Values of one microsecond or
            // less, zero and negatives included, give an empty string.
            double dataTime = (dataNo - provider.OriginNo) * provider.Interval;

            if (dataTime > 3600)
            {
                timeText = string.Format("{0:0.00}h", dataTime / 3600);
            }
            else if (dataTime > 60)
            {
                timeText = string.Format("{0:0.00}min", dataTime / 60);
            }
            else if (dataTime > 1)
            {
                timeText = string.Format("{0:0.00}s", dataTime);
            }
            else if (dataTime > 0.001)
            {
                timeText = string.Format("{0:0.00}ms", dataTime * 1000);
            }
            else if (dataTime > 0.000001)
            {
                timeText = string.Format("{0:0.00}us", dataTime * 1000 * 1000);
            }

            return timeText;
        }

        public virtual void ParseParam(string param) { }

        public override PColor GetBackground()
        {
            return parent.GetBackground();
        }

        public override void MouseDoubleClick(MouseButtons button, Point point)
        {
            Activated?.Invoke(this, null);
        }

        public override void GetClipRect(out Rectangle rect)
        {
            // Marks clip to their parent's area; with no parent the rectangle is empty.
            if (parent != null)
                parent.GetClipRect(out rect);
            else
                rect = Rectangle.Empty;
        }
    }
}
