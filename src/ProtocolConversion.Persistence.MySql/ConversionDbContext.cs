/*
 * Maps stored conversion messages to one MySQL table, setting column lengths and storage types and
 * adding indexes on the fields the cache is searched by. Stage and Direction are saved as their
 * enum member names rather than numbers. The model is read when the store creates the schema and
 * for every save and query.
 */
using ProtocolConversion.Abstractions.Messages;
using Microsoft.EntityFrameworkCore;

namespace ProtocolConversion.Persistence.MySql;

/// <summary>通道缓存的数据库上下文。</summary>
public class ConversionDbContext(DbContextOptions<ConversionDbContext> options) : DbContext(options)
{
    public DbSet<StoredMessage> Messages => Set<StoredMessage>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        var entity = modelBuilder.Entity<StoredMessage>();
        entity.ToTable("conversion_messages");
        entity.HasKey(x => x.Id);
        entity.Property(x => x.Id).ValueGeneratedOnAdd();
        entity.Property(x => x.InstanceName).HasMaxLength(128);
        entity.Property(x => x.RouteName).HasMaxLength(128);
        // Enum names are stored as text in a 16-character column, so any member name must fit in
        // 16 characters.
        entity.Property(x => x.Stage).HasConversion<string>().HasMaxLength(16);
        entity.Property(x => x.Direction).HasConversion<string>().HasMaxLength(16);
        entity.Property(x => x.Error).HasMaxLength(2048);
        entity.Property(x => x.SourceProtocol).HasMaxLength(64);
        entity.Property(x => x.SourceEndpoint).HasMaxLength(512);
        entity.Property(x => x.TargetProtocol).HasMaxLength(64);
        entity.Property(x => x.ContentType).HasMaxLength(128);
        // Headers and payload use MySQL long types, so no length limit applies to them, unlike the
        // capped text columns above.
        entity.Property(x => x.HeadersJson).HasColumnType("longtext");
        entity.Property(x => x.Payload).HasColumnType("longblob");
        entity.HasIndex(x => x.MessageId);
        entity.HasIndex(x => x.CorrelationId);
        entity.HasIndex(x => x.StoredAt);
        entity.HasIndex(x => x.Stage);
        // The composite index leads with InstanceName, so lookups by instance alone can also use
        // it.
        entity.HasIndex(x => new { x.InstanceName, x.StoredAt });
    }
}
