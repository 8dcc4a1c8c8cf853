/*
 * Maps names to factory delegates, comparing names ordinally and ignoring case, and creates a new
 * handler on each successful lookup. Seven names are registered up front, and the constructor adds
 * five aliases that share existing factories. Callers can add or remove entries. Resolving a null
 * or unknown name goes to CreateFallback, which returns null here.
 */
using System;
using System.Collections.Generic;

internal sealed class HandlerRegistry : KS
{
    readonly Dictionary<string, HandlerFactory> factories = new Dictionary<string, HandlerFactory>(StringComparer.OrdinalIgnoreCase)
    {
        {
            StringLookup.Z(-1718219275),
            () => new n()
        },
        {
            StringLookup.Z(-1718222269),
            () => new nS()
        },
        {
            StringLookup.Z(-1718222259),
            () => new FocusEvent()
        },
        {
            StringLookup.Z(-1718222244),
            () => new Hw()
        },
        {
            StringLookup.Z(-1718222224),
            () => new Pw()
        },
        {
            StringLookup.Z(-1718222329),
            () => new Tw()
        },
        {
            StringLookup.Z(-1718222314),
            () => new GS()
        }
    };

    public HandlerRegistry()
    {
        // Each alias copies the target's delegate at this moment, so unregistering the target
        // later leaves the alias working.
        RegisterAlias(StringLookup.Z(-1718222300), StringLookup.Z(-1718219275));
        RegisterAlias(StringLookup.Z(-1718222281), StringLookup.Z(-1718219275));
        RegisterAlias(StringLookup.Z(-1718222138), StringLookup.Z(-1718222269));
        RegisterAlias(StringLookup.Z(-1718222121), StringLookup.Z(-1718222244));
        RegisterAlias(StringLookup.Z(-1718222105), StringLookup.Z(-1718222224));
    }

    public void Register(string name, HandlerFactory factory)
    {
        // Dictionary.Add throws when the name, or a case variant of it, is already present,
        // aliases included.
        factories.Add(name, factory);
    }

    public HandlerFactory Unregister(string name)
    {
        HandlerFactory factory;
        // Returns the removed factory, or null when the name was not registered.
        if (factories.TryGetValue(name, out factory))
        {
            factories.Remove(name);
        }
        return factory;
    }

    protected n CreateFallback(string name)
    {
        return null;
    }

    public n Resolve(string name)
    {
        HandlerFactory factory;
        // The null check comes first because a Dictionary lookup with a null key throws
        // ArgumentNullException.
        if (name != null && factories.TryGetValue(name, out factory))
        {
            return factory();
        }
        return CreateFallback(name);
    }

    void RegisterAlias(string alias, string target)
    {
        // The indexer throws KeyNotFoundException if the target is not registered yet, so each
        // alias must be added after its target.
        factories.Add(alias, factories[target]);
    }

    internal delegate n HandlerFactory();
}
