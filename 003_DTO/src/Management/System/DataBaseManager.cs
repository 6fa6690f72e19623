/*
 * Sets the database connection through WebSiteBE's IIS connection call, passing the request's
 * server, database name, credentials, audit flag and kind. It maps the returned connection to a
 * DataBaseDTO and wraps it in a ResponseDTO with a fixed success message.
 */
using AutoMapper;
using Business.Commons;
using Business.IIS;
using Data;
using DTO.Models;
using Microsoft.Extensions.Logging;
using System.IO.Compression;

namespace DTO.Management.System
{
    public class DataBaseManager
    {
        static ILoggerFactory loggerFactory = new LoggerFactory();
        /// <summary>
        /// A per-instance mapper holding only DataBaseProfile, separate from the shared ManagerBase
        /// mapper.
        /// </summary>
        public IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.AddProfile<DataBaseProfile>();

        }).CreateMapper();

        private DataBaseBE _be = new();
        public async Task<ResponseDTO> SetDataBaseConnection(DataBaseDTO req)
        {
            var con = await new WebSiteBE().SetIISConnection(req.Server, req.DataBaseName, req.User, req.Password, req.IsAudited, req.DataBaseKind);

            var dto = mapper.Map<DataBaseDTO>(con);

            var message = "Database connection set successfully.";

            return new ResponseDTO
            {
                Message = message,
                Model = dto
            };
        }
    }
}
