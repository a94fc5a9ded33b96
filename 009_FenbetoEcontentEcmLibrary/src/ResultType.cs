namespace Fenbeto.Econtent.Ecm.Library
{
	/// <summary>
	/// Retrieve ResultType
	/// </summary>
	public enum ResultType
	{
		/// <summary>
		/// Only two distinct values exist. Every alias equals Basic (0) or Detailed (1), so
		/// switches and comparisons treat aliases as identical.
		/// </summary>
		Basic,
		Detailed,

		// Grafias usadas pelos chamadores: o Biz passa uma e o DataAccess testa outra, por isso partilham o valor.
		Simple = Basic, NORMAL = Basic, Noraml = Basic, One = Basic, Single = Basic, Individual = Basic, Loaded = Basic,
		Array = Basic, DataTable = Basic, Entity = Basic, AccessGroup = Basic, Summary = Basic, TableBasic = Basic,
		TableWithoutDetails = Basic, Default = Basic, ApplicationEntity = Basic,
		Details = Detailed, Detail = Detailed, DETAIL = Detailed, Complex = Detailed, Full = Detailed, TableComplete = Detailed,
		IncludeChildren = Detailed, ApplicationDetailsEntity = Detailed
	}

}
