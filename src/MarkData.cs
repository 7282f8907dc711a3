namespace MelviRix.Graph.Trend
{
	/// <summary>
	/// マークのデータ
	/// </summary>
	public class MarkData
	{
		/// <summary>
		/// All fields are set only in the constructor, so a record never changes; an update
		/// replaces the record instead.
		/// </summary>
		private long group;
		private long dataNo;
		private string label;
		/// <summary>
		/// MarkNo is the key a MarkDataManager stores the record under.
		/// </summary>
		private int markNo;

		/// <summary>
		/// グループパターン
		/// </summary>
		public long Group
		{
			get { return this.group; }
		}

		/// <summary>
		/// データ番号
		/// </summary>
		public long DataNo
		{
			get { return this.dataNo; }
		}

		/// <summary>
		/// マークとともに表示する文字列
		/// </summary>
		public string Label
		{
			get { return this.label; }
		}

		/// <summary>
		/// マーク番号
		/// </summary>
		public int MarkNo
		{
			get { return this.markNo; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="markNo">マーク番号</param>
		/// <param name="group">グループパターン</param>
		/// <param name="dataNo">データ番号</param>
		/// <param name="label">マークとともに表示する文字列</param>
		public MarkData(int markNo, long group, long dataNo, string label)
		{
			this.markNo = markNo;
			this.group = group;
			this.dataNo = dataNo;
			this.label = label;
		}
	}
}
