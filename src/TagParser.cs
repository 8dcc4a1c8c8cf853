/*
 * Chooses a default string and a string for each tile from three StringLookup values, keyed
 * -1718201372, -1718346107 and -1718346093, using either an option string from parameters or the
 * first filter entry of each component in filterSpec. Without an option the choice follows the
 * components' filter values; with one, tokens are read in order, and a token starting with 't'
 * selects tiles for the value token after it. A final pass walks every tile, checks its choice
 * against the filter values, and switches it or throws ArgumentException. GetUniformValue supplies
 * each tile's shared component value and rejects tiles whose components disagree.
 */
using System;

internal class TagParser : sz, io
{
    public TagParser(int tileCount, int componentCount, byte specType, e6 filterSpec, fM parameters)
        : base(tileCount, componentCount, specType)
    {
        // The option is read from parameters under key -1718328901; null means that no explicit
        // option was given.
        string option = parameters.fMFgZ(StringLookup.Z(-1718328901));
        if (option == null)
        {
            // With fewer than three components the default is the -1718201372 string, and no tile
            // is set in this path.
            if (componentCount < 3)
            {
                GoFgZ((object)StringLookup.Z(-1718201372));
                return;
            }
            // When the boolean parameter for key -1718108410 is set, the default is the
            // -1718346107 string and no tile is set.
            if (parameters.fMFgZ(StringLookup.Z(-1718108410)))
            {
                GoFgZ((object)StringLookup.Z(-1718346107));
                return;
            }
            // The default is derived from the first filter entry of components 0–2 in their
            // component-level settings.
            int[] values = new int[this.C];
            for (int i = 0; i < 3; i++)
            {
                U6[][] filters = (U6[][])filterSpec.GoFgZ(i);
                values[i] = filters[0][0].U6FgZ();
            }
            bool differs = false;
            for (int j = 1; j < 3; j++)
            {
                if (values[j] != values[0])
                {
                    differs = true;
                }
            }
            // Example: values {1,1,1} choose the -1718346107 string, {0,0,0} the -1718346093
            // string, and {0,1,0} the -1718201372 string.
            if (differs)
            {
                GoFgZ((object)StringLookup.Z(-1718201372));
            }
            else
            {
                U6[][] firstFilters = (U6[][])filterSpec.GoFgZ(0);
                if (firstFilters[0][0].U6FgZ() == 0)
                {
                    GoFgZ((object)StringLookup.Z(-1718346093));
                }
                else
                {
                    GoFgZ((object)StringLookup.Z(-1718346107));
                }
            }
            // The same rule is applied to each tile using that tile's own filter entries.
            for (int tile = 0; tile < tileCount; tile++)
            {
                int[] tileValues = new int[this.C];
                for (int component = 0; component < 3; component++)
                {
                    U6[][] tileFilters = (U6[][])filterSpec.GoFgZ(tile, component);
                    tileValues[component] = tileFilters[0][0].U6FgZ();
                }
                bool tileDiffers = false;
                for (int component = 1; component < this.C; component++)
                {
                    if (tileValues[component] != tileValues[0])
                    {
                        tileDiffers = true;
                    }
                }
                if (tileDiffers)
                {
                    base.GoFgu(tile, (object)StringLookup.Z(-1718201372));
                    continue;
                }
                U6[][] firstTileFilters = (U6[][])filterSpec.GoFgZ(tile, 0);
                if (firstTileFilters[0][0].U6FgZ() == 0)
                {
                    base.GoFgu(tile, (object)StringLookup.Z(-1718346093));
                }
                else
                {
                    base.GoFgu(tile, (object)StringLookup.Z(-1718346107));
                }
            }
            // Returning here skips the token parsing and the final check below.
            return;
        }
        iV.t tokenizer = new iV.t(option);
        // Mode 0 means that no tile selection is pending; mode 2 means that the previous token
        // selected tiles.
        int mode = 0;
        bool[] selectedTiles = null;
        while (tokenizer.ivq())
        {
            string token = tokenizer.Z();
            // Tokens are classified by their first character before their full text is compared.
            char first = token[0];
            if (first != 'c')
            {
                if (first == 't')
                {
                    // Go.Z turns the token and u into a per-tile selection array used by the next
                    // value token.
                    selectedTiles = Go.Z(token, this.u);
                    if (mode == 1)
                    {
                        mode = 3;
                    }
                    else
                    {
                        mode = 2;
                    }
                    continue;
                }
            }
            else
            {
                // A token starting with 'c' is rejected.
                throw new ArgumentException(StringLookup.Z(-1718346421));
            }
            // The first value token gives the default, or each selected tile, the -1718201372
            // string.
            if (token.Equals(StringLookup.Z(-1718198836)))
            {
                switch (mode)
                {
                    case 0:
                        GoFgZ((object)StringLookup.Z(-1718201372));
                        break;
                    case 2:
                        {
                            for (int tile = selectedTiles.Length - 1; tile >= 0; tile--)
                            {
                                if (selectedTiles[tile])
                                {
                                    base.GoFgu(tile, (object)StringLookup.Z(-1718201372));
                                }
                            }
                            break;
                        }
                }
            }
            else if (token.Equals(StringLookup.Z(-1718198843)))
            {
                // The second value token needs at least three components.
                if (componentCount < 3)
                {
                    throw new ArgumentException(StringLookup.Z(-1718346481));
                }
                switch (mode)
                {
                    case 0:
                        GoFgZ((object)StringLookup.Z(-1718346107));
                        break;
                    case 2:
                        {
                            for (int tile = selectedTiles.Length - 1; tile >= 0; tile--)
                            {
                                if (selectedTiles[tile])
                                {
                                    // Each selected tile gets the -1718346107 string when its
                                    // shared value is 1 and the -1718346093 string otherwise;
                                    // GetUniformValue throws first if the tile's components
                                    // disagree.
                                    if (GetUniformValue(tile, filterSpec) == 1)
                                    {
                                        base.GoFgu(tile, (object)StringLookup.Z(-1718346107));
                                    }
                                    else
                                    {
                                        base.GoFgu(tile, (object)StringLookup.Z(-1718346093));
                                    }
                                }
                            }
                            break;
                        }
                }
            }
            else
            {
                // Any other token throws, and the message includes the whole option.
                throw new ArgumentException(StringLookup.Z(-1718346270) + option);
            }
            // The selection is cleared after each value token, so after a 't' token followed by
            // two value tokens, the first applies to the selected tiles and the second to the
            // default.
            mode = 0;
            selectedTiles = null;
        }
        // When no value token set a default, the default becomes the -1718201372 string, and tiles
        // for which GoFgu(tile) returns false get the same filter-based choice as in the no-option
        // path.
        if (GoFgZ() == null)
        {
            GoFgZ((object)StringLookup.Z(-1718201372));
            for (int tile = 0; tile < tileCount; tile++)
            {
                if (!GoFgu(tile))
                {
                    int[] tileValues = new int[this.C];
                    for (int component = 0; component < 3; component++)
                    {
                        U6[][] tileFilters = (U6[][])filterSpec.GoFgZ(tile, component);
                        tileValues[component] = tileFilters[0][0].U6FgZ();
                    }
                    bool tileDiffers = false;
                    for (int component = 1; component < this.C; component++)
                    {
                        if (tileValues[component] != tileValues[0])
                        {
                            tileDiffers = true;
                        }
                    }
                    if (tileDiffers)
                    {
                        base.GoFgu(tile, (object)StringLookup.Z(-1718201372));
                        continue;
                    }
                    U6[][] firstTileFilters = (U6[][])filterSpec.GoFgZ(tile, 0);
                    if (firstTileFilters[0][0].U6FgZ() == 0)
                    {
                        base.GoFgu(tile, (object)StringLookup.Z(-1718346093));
                    }
                    else
                    {
                        base.GoFgu(tile, (object)StringLookup.Z(-1718346107));
                    }
                }
            }
        }
        // Checks tiles from last to first; tiles holding the -1718201372 string are not checked.
        for (int tile = tileCount - 1; tile >= 0; tile--)
        {
            if (!((string)GoFgu(tile)).Equals(StringLookup.Z(-1718201372)))
            {
                if (((string)GoFgu(tile)).Equals(StringLookup.Z(-1718346107)))
                {
                    // The -1718346107 string needs a shared value of 1. A value of 0 switches the
                    // tile to the -1718346093 string, unless GoFgu(tile) is true, in which case it
                    // throws with the tile index.
                    switch (GetUniformValue(tile, filterSpec))
                    {
                        case 1:
                            continue;
                        case 0:
                            if (GoFgu(tile))
                            {
                                throw new ArgumentException(StringLookup.Z(-1718346341) + tile);
                            }
                            base.GoFgu(tile, (object)StringLookup.Z(-1718346093));
                            continue;
                    }
                }
                else
                {
                    // Any other string needs a shared value of 0. A value of 1 switches the tile
                    // to the -1718346107 string, unless GoFgu(tile) is true, in which case it
                    // throws with the tile index.
                    switch (GetUniformValue(tile, filterSpec))
                    {
                        case 0:
                            continue;
                        case 1:
                            if (GoFgu(tile))
                            {
                                throw new ArgumentException(StringLookup.Z(-1718346626) + tile);
                            }
                            base.GoFgu(tile, (object)StringLookup.Z(-1718346107));
                            continue;
                    }
                }
                // Reached when the shared value is neither 0 nor 1, for example 2, in either
                // branch.
                throw new ArgumentException(StringLookup.Z(-1718346683));
            }
        }
    }

    /// <summary>
    /// Reads the first filter entry of each of C components, from the component-level settings when
    /// tile is -1 and from that tile otherwise, and returns the shared value. Throws
    /// ArgumentException if any component differs from component 0. Example: {1,1,1} returns 1,
    /// while {1,0,1} throws.
    /// </summary>
    private int GetUniformValue(int tile, e6 filterSpec)
    {
        int[] values = new int[this.C];
        for (int component = 0; component < this.C; component++)
        {
            U6[][] filters;
            if (tile == -1)
            {
                filters = (U6[][])filterSpec.GoFgZ(component);
            }
            else
            {
                filters = (U6[][])filterSpec.GoFgZ(tile, component);
            }
            values[component] = filters[0][0].U6FgZ();
        }
        bool differs = false;
        for (int component = 1; component < this.C; component++)
        {
            if (values[component] != values[0])
            {
                differs = true;
            }
        }
        if (differs)
        {
            throw new ArgumentException(StringLookup.Z(-1718346712));
        }
        return values[0];
    }
}
