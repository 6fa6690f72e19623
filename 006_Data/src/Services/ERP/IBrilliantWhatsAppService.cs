/*
 * Internal contract for a WhatsApp messaging client: template and free-text sends, a 24-hour
 * session check per phone number, and a cancellable stream of received messages.
 */
using Data.DTO.ERP.WhatsApp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Data.Services.ERP
{
    internal interface IBrilliantWhatsAppService
    {
        bool IsAvailable { get; }

        Task SendTemplateAsync(
            string phoneNumber,
            string templateName,
            IList<string> parameterList = null);
        /// <summary>
        /// Here each template parameter carries a Type alongside its Value, unlike the plain string
        /// list of the overload above.
        /// </summary>
        Task SendTemplateAsync(
           string phoneNumber,
           string templateName,
           IList<(string Type, string Value)> parameterList = null);


        Task SendFreeTextAsync(
            string phoneNumber,
            string message);

        Task<bool> Check24hSessionAsync(
            string phoneNumber);
        Task StartReceivedStreamAsync(
        Action<StreamDTO> onMessage,
        CancellationToken cancellationToken = default);


    }
}
