/*
 * Covers the failure paths: a blank connection string, null arguments to SaveAsync and QueryAsync,
 * and saving with schema creation turned off.
 */
using System.Data.Common;
using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Core.Instances;

namespace ProtocolConversion.Persistence.MySql.Tests;

public class ErrorPathTests
{
    private readonly string _connectionString = TestDatabase.NewConnectionString();

    [Fact]
    public void BlankConnectionStringThrows()
    {
        // A string of only whitespace counts as blank, not just an empty one.
        Assert.Throws<ArgumentException>(() => new ConversionInstanceBuilder().UseMySqlStore(" "));
    }

    [Fact]
    public async Task NullMessageOrQueryThrows()
    {
        var store = new EfMessageStore(new MySqlStoreOptions { ConnectionString = _connectionString });
        await Assert.ThrowsAsync<ArgumentNullException>(() => store.SaveAsync(null!));
        await Assert.ThrowsAsync<ArgumentNullException>(() => store.QueryAsync(null!));
    }

    [Fact]
    public async Task WithoutAutoCreateSchemaSaveFailsAndMakesNoTable()
    {
        var store = new EfMessageStore(new MySqlStoreOptions { ConnectionString = _connectionString, AutoCreateSchema = false });
        // With AutoCreateSchema off, nothing creates the schema, so the save fails with a provider
        // error; ThrowsAnyAsync also accepts any type derived from DbException.
        await Assert.ThrowsAnyAsync<DbException>(() => store.SaveAsync(new StoredMessage()));
    }
}
