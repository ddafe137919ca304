/*
 * Holds the status and phrase override copied from an addPhraseOverrideForProfile reply.
 */
using ValtedorWebApiResponse;

namespace Valtedor
{
    public class AddPhraseOverrideForProfileResponse : StatusResponse
    {
        public responsePhraseOverride phraseOverride;
    }
}
