/*
 * Declares the browser IndexedDB database for BlazorDexie, at schema version 5, with typed stores
 * for client logs, server logs, user groups, languages and a dummy table. Each store's key path is
 * given by the string passed to its constructor.
 */
using BlazorDexie.Database;
using BlazorDexie.JsModule;
using BlazorDexie.Options;
using Microsoft.Extensions.Logging;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Shared.Data;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Storage;

/// <inheritdoc />
public class DefaultDbDexieDeclaration : Db<DefaultDbDexieDeclaration>
{
	/// <inheritdoc />
	public DefaultDbDexieDeclaration(IModuleFactory jsModuleFactory, ILoggerFactory loggerFactory)
		: base("collAnonDefaultDB", 5, Array.Empty<IDbVersion>(), new BlazorDexieOptions(jsModuleFactory, loggerFactory), null, null) { }


	#region Logs
	/// <summary>
	/// The "++" prefix makes the database assign increasing integer keys.
	/// </summary>
	public Store<ClientLogs, int> ClientsLogs { get; set; } = new("++Id" /*autoincrement*/);

	/// <summary>
	/// Server log entries must carry their own string Id.
	/// </summary>
	public Store<ViewLog, string> ServerLogs { get; set; } = new("Id");
	#endregion

	#region User Informations
	public Store<ViewUserGroup, Guid> UserGroups { get; set; } = new("Id");
	#endregion

	#region Dummy
	public Store<DummyDbModel, int> Dummy { get; set; } = new("Id");
	#endregion

	#region Languages
	/// <summary>
	/// Languages are keyed by their International2Code value, so one code holds one row.
	/// </summary>
	public Store<ViewLanguage, string> Languages { get; set; } = new("International2Code");
	#endregion
}
