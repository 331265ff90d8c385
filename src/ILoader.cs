using System;
using System.Collections.Generic;

/// <summary>
/// A load in progress. Objects queue work in DeferredLoading (run once every object exists) and
/// PostLoading (run after that), typically to relink references by id.
/// </summary>
public interface ILoader
{
    IList<Action> DeferredLoading { get; }
    IList<Action> PostLoading { get; }
    bool IsLoading { get; set; }
}
