/*
 * Checks that AddMySqlMessageStore registers one shared IMessageStore named "mysql" that
 * round-trips a payload, and that it keeps a store registered earlier. Each test instance gets its
 * own new database from TestDatabase.
 */
using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Abstractions.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace ProtocolConversion.Persistence.MySql.Tests;

public class DependencyInjectionTests
{
    private readonly string _connectionString = TestDatabase.NewConnectionString();

    [Fact]
    public async Task RegistersOneSingletonStoreThatSavesAndReads()
    {
        var provider = new ServiceCollection().AddMySqlMessageStore(o => o.ConnectionString = _connectionString).BuildServiceProvider();
        var store = provider.GetRequiredService<IMessageStore>();
        // Assert.Single over GetServices proves there is exactly one registration, and Assert.Same
        // proves that resolving twice returns the same object.
        Assert.Same(store, Assert.Single(provider.GetServices<IMessageStore>()));
        Assert.Equal("mysql", store.Name);

        await store.SaveAsync(new StoredMessage { MessageId = "di", Payload = [1, 2, 3] });
        // An empty query matches only the one saved row because the database is new for this test
        // instance.
        Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(await store.QueryAsync(new MessageQuery())).Payload);
    }

    [Fact]
    public void KeepsStoreRegisteredBefore()
    {
        var earlier = new EfMessageStore(new MySqlStoreOptions { ConnectionString = _connectionString });
        var provider = new ServiceCollection().AddSingleton<IMessageStore>(earlier)
            .AddMySqlMessageStore(o => o.ConnectionString = _connectionString).BuildServiceProvider();
        // GetRequiredService resolves the last registration, so getting the earlier store back
        // shows AddMySqlMessageStore added no second one.
        Assert.Same(earlier, provider.GetRequiredService<IMessageStore>());
    }
}
