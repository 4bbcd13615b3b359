/*
 * Saves and queries conversion messages in MySQL through EF Core. The constructor checks the
 * connection string and builds the context options once. Each save or query then opens its own
 * short-lived context from those options. Before either operation, the store can create the schema
 * once per instance, behind a semaphore so that concurrent first calls create it only once.
 * Queries AND together the filters that are set, return the newest rows first by Id, and page with
 * Skip and Take.
 */
using ProtocolConversion.Abstractions.Messages;
using ProtocolConversion.Abstractions.Storage;
using Microsoft.EntityFrameworkCore;

namespace ProtocolConversion.Persistence.MySql;

/// <summary>使用 EF Core + MySQL 的通道缓存。</summary>
public sealed class EfMessageStore : IMessageStore
{
    private readonly MySqlStoreOptions _options;
    private readonly DbContextOptions<ConversionDbContext> _contextOptions;
    /// <summary>
    /// Set only after the schema is created, so a failed attempt lets the next call try again.
    /// </summary>
    private bool _initialized;
    private readonly SemaphoreSlim _initGate = new(1, 1);

    public EfMessageStore(MySqlStoreOptions options)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
        if (string.IsNullOrWhiteSpace(options.ConnectionString))
        {
            throw new ArgumentException("必须配置 MySQL 连接字符串。", nameof(options));
        }

        // Built once and shared by every context; ResolveServerVersion may contact the server
        // here.
        _contextOptions = new DbContextOptionsBuilder<ConversionDbContext>()
            .UseMySql(options.ConnectionString, ResolveServerVersion(options))
            .Options;
    }

    /// <inheritdoc />
    public string Name => "mysql";

    /// <summary>
    /// A configured version wins. Otherwise detection needs a reachable server at construction
    /// time.
    /// </summary>
    private static ServerVersion ResolveServerVersion(MySqlStoreOptions options)
    {
        if (!string.IsNullOrWhiteSpace(options.ServerVersion))
        {
            return ServerVersion.Parse(options.ServerVersion);
        }
        try
        {
            return ServerVersion.AutoDetect(options.ConnectionString);
        }
        catch
        {
            // 连接不可用时回退到保守默认值，建议部署时显式配置 ServerVersion。
            return new MySqlServerVersion(new Version(8, 0, 0));
        }
    }

    private ConversionDbContext CreateContext() => new(_contextOptions);

    private async Task EnsureInitializedAsync(CancellationToken cancellationToken)
    {
        // Fast path without the lock. With AutoCreateSchema off, nothing is created and the tables
        // must already exist.
        if (_initialized || !_options.AutoCreateSchema)
        {
            return;
        }
        await _initGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Checked again after the gate is acquired, because another caller may have finished
            // while this one waited.
            if (_initialized)
            {
                return;
            }
            await using var context = CreateContext();
            // Creates the database and tables from the model only when they are absent. It does
            // not alter an existing schema.
            await context.Database.EnsureCreatedAsync(cancellationToken).ConfigureAwait(false);
            _initialized = true;
        }
        finally
        {
            _initGate.Release();
        }
    }

    /// <inheritdoc />
    public async Task SaveAsync(StoredMessage message, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(message);
        await EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);
        await using var context = CreateContext();
        // Id is generated by the database, so EF writes the new key back into the message after
        // SaveChangesAsync.
        context.Messages.Add(message);
        await context.SaveChangesAsync(cancellationToken).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyList<StoredMessage>> QueryAsync(MessageQuery query, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(query);
        await EnsureInitializedAsync(cancellationToken).ConfigureAwait(false);

        await using var context = CreateContext();
        // No tracking, because the rows outlive this context, which is disposed on return.
        IQueryable<StoredMessage> q = context.Messages.AsNoTracking();

        if (query.InstanceName is { } instance)
        {
            q = q.Where(r => r.InstanceName == instance);
        }
        if (query.RouteName is { } route)
        {
            q = q.Where(r => r.RouteName == route);
        }
        if (query.MessageId is { } msgId)
        {
            q = q.Where(r => r.MessageId == msgId);
        }
        if (query.CorrelationId is { } corr)
        {
            q = q.Where(r => r.CorrelationId == corr);
        }
        if (query.Stage is { } stage)
        {
            q = q.Where(r => r.Stage == stage);
        }
        if (query.SourceProtocol is { } protocol)
        {
            q = q.Where(r => r.SourceProtocol == protocol);
        }
        if (query.From is { } from)
        {
            // From and To are both inclusive, and they filter on Timestamp, not StoredAt.
            q = q.Where(r => r.Timestamp >= from);
        }
        if (query.To is { } to)
        {
            q = q.Where(r => r.Timestamp <= to);
        }

        // Take of zero or less falls back to 100. For example, Skip 20 with Take 0 returns the
        // 21st to 120th newest rows by Id.
        return await q
            .OrderByDescending(r => r.Id)
            .Skip(query.Skip)
            .Take(query.Take <= 0 ? 100 : query.Take)
            .ToListAsync(cancellationToken)
            .ConfigureAwait(false);
    }
}
