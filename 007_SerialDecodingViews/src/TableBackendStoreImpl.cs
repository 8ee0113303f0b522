/*
 * Supplies the table backend store with a MacTableBackend for each requested id by overriding its
 * factory method.
 */
namespace SerialDecodingViews
{
	using System;
	using Velbebex.Interfaces.Table;

	public class TableBackendStoreImpl : TableBackendStore<MacTableBackend>
	{
		
		protected override MacTableBackend CreateTableBackend(Guid id)
		{
			return new MacTableBackend(id);
		}
	}
}
