/*
 * Translates text through one GoogleTranslateBE kept in a field.
 */
using System;
using System.Threading.Tasks;
using Business.Commons;

namespace FDM.Commons
{
    public class GoogleTranslateFDM
    {
        GoogleTranslateBE _be = new GoogleTranslateBE();

        public async Task<string> TranslateToEnglishAsync(string text)
        {
            return await _be.TranslateToEnglishAsync(text);
        }
        /// <summary>
        /// Calls the business layer's Arabic translation, so "local" here means Arabic.
        /// </summary>
        public async Task<string> TranslateToLocalAsync(string text)
        {
            return await _be.TranslateToArabicAsync(text);
        }
    }
}
