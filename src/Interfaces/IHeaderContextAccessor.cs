/*
 * Extends the base header accessor with a full header context, read through a getter or property
 * and replaced by SetHeaderContext. It also exposes channel, language, module and submodule
 * properties.
 */
using Core.Shared.Enums;
using Core.Shared.Models.Common;
using Core.Shared.Models.ServiceDiscovery;

namespace Core.Shared.Interfaces;

public interface IHeaderContextAccessor : IBaseHeaderContextAccessor
{
    ChannelTypes Channel { get; }
    string Lang { get; }
    Module Module { get; }
    Module SubModule { get; }
    HeaderContext GetHeaderContext();
    HeaderContext Context { get; }
    void SetHeaderContext(HeaderContext value);
}
