namespace Fenbeto.Econtent.Ecm.Library
{
	/// <summary>
	/// Retrieve ResultType
	/// </summary>
	public enum ResultType
	{
		Basic,
		Detailed
	}

}
