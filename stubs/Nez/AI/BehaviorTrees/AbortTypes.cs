// Stand-in for Nez (no registry serves it): conditional-abort kinds of a composite and their flag test.
using System;

namespace Nez.AI.BehaviorTrees
{
    [Flags]
    public enum AbortTypes
    {
        None = 0,
        // a running lower-priority sibling is aborted when this composite's first conditional changes
        LowerPriority = 1,
        // this composite's own running child is aborted when one of its earlier conditionals changes
        Self = 2,
        Both = LowerPriority | Self
    }

    public static class AbortTypesExt
    {
        public static bool Has(this AbortTypes self, AbortTypes check)
        {
            return (self & check) == check;
        }
    }
}
