/*
 * Holds the status and phrase overrides copied from listPhraseOverridesForProfile.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class ListPhraseOverridesForProfileResponse : StatusResponse
    {
        public responsePhraseOverride[] phraseOverrides;
    }
}
