namespace DranoTra.Core.Anomaly
{
	/// <summary>
	/// Holds only a caption and a description, both set once by the constructor.
	/// </summary>
	public class BaseAnomaly
	{
		public string Caption { get; private set; }
		public string Description { get; private set; }
		public BaseAnomaly(string caption, string description)
		{
			Caption = caption;
			Description = description;
		}
	}
}
