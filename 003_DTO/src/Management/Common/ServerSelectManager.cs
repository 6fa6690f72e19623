/*
 * Searches entities of a chosen type by kind and text, and maps the matches into a paged DTO
 * result with a status message.
 */
using Data;
using Data.VO.Commons;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Accounts;
using Data.VO.RealEstate;
using Data.VO.HR;
using Data.VO;
using DTO;
using DTO.Models;
using DTO.Models.Commons;
using Business.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DTO.Management.Common
{
    public class ServerSelectManager : ManagerBase
    {
        private ServerSelectBE _be = new();

        /// <summary>
        /// TSource is the entity type searched and TResult the DTO type each match maps to; req is
        /// passed to the mapper too.
        /// </summary>
        public async Task<PagedResultDTO> FetchServerList<TSource, TResult>(ServerSelectDTO req)
            where TSource : AppBaseEntity, new()
            where TResult : BaseDTO, new()
        {
            // Use Search method to get entities
            var entities = await _be.Search<TSource>(
                req.Kind,
                req.Text
            );

            // With no matches, mapping is skipped and the page number and size stay null.
            if (entities.Count == 0)
                return new PagedResultDTO 
                { 
                    Message = $"{req.Kind} server list is empty.", 
                    PageNumber = null, 
                    PageSize = null 
                };

            var result = mapper.MapPagedResult<TResult, TSource>(entities, req);
            // A null List leaves the count blank in the message.
            result.Message = $"{req.Kind} server list fetched successfully. Total count: {result.List?.Cast<TResult>().Count()}.";
            
            return result;
        }
    }
}
