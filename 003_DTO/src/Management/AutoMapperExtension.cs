/*
 * Extension methods on IMapper that add checks around AutoMapper mapping. MapChecked maps one
 * object and turns a missing source into a business exception. MapList maps any enumerable and can
 * cap it at 50 items. MapPagedResult pages an in-memory entity list, maps the slice and fills a
 * PagedResultDTO. The pager writes its normalized page number and size back into the PagedBase it
 * is given, so the caller's request object changes too.
 */
using AutoMapper;
using Data;
using DTO.Models;
using System.Collections;

namespace DTO.Management
{
    public static class AutoMapperExtension
    {
        public static TDestination MapChecked<TDestination>(this IMapper mapper, object source, string code, string propertyName = "Code")
        {
            // A null source is treated as a missing record, so with propertyName "Code" and code
            // "A1" the message text is "Code : A1".
            if (source == null)
                throw new Business.BEException(propertyName + " : " + code, Business.BEException.MessageNumber.ObjectDoesnotExsit);

            var result = mapper.Map<TDestination>(source);
            if (result == null)
                throw new NullReferenceException("Mapping failed for type " + typeof(TDestination).Name + " from source " + source.GetType().Name);

            return result;
        }

        public static IList<TDestination> MapList<TDestination>(this IMapper mapper, object sourceList, bool limintList = false)
        {
            IList<TDestination> result = new List<TDestination>();

            if (limintList)
            {
                // Only an IList longer than 50 is cut to its first 50 items; other enumerables
                // pass through uncapped.
                if (sourceList is IList list && list.Count > 50)
                    sourceList = list.Cast<object>().Take(50).ToList();
            }

            // The dynamic cast means sourceList must be enumerable at runtime, and each element is
            // mapped through a dynamic call.
            foreach (var item in (dynamic)sourceList)
            {
                result.Add(mapper.Map<TDestination>(item));
            }

            return result;
        }

        public static PagedResultDTO MapPagedResult<TDestination, T>(this IMapper mapper, IList<T> source, PagedBase pagedRequest)
            where TDestination : BaseDTO, new()
            where T : AppBaseEntity
        {
            IList<T> pageItems;
            int totalCount = source.Count;

            // A page number that is null, zero or negative becomes 1.
            if (pagedRequest.PageNumber == null || pagedRequest.PageNumber <= 0)
                pagedRequest.PageNumber = 1;

            // A negative PageSize turns paging off (else branch); zero falls back to 10.
            if (pagedRequest.PageSize >= 0)
            {
                if (pagedRequest.PageSize == 0)
                    pagedRequest.PageSize = 10;

                // With 23 items and size 10 there are 3 pages, so page 5 is clamped to 3 and Skip
                // 20, Take 10 yields 3 items; with no items totalPages is 0 and the page is left
                // as is.
                int totalPages = (int)Math.Ceiling((double)totalCount / pagedRequest.PageSize.Value);
                if (pagedRequest.PageNumber > totalPages && totalPages > 0)
                    pagedRequest.PageNumber = totalPages;

                pageItems = source
                    .Skip((pagedRequest.PageNumber.Value - 1) * pagedRequest.PageSize.Value)
                    .Take(pagedRequest.PageSize.Value)
                    .ToList();
            }
            else
            {
                // Without paging, the whole list is one page whose size is the item count.
                pageItems = source.ToList();
                pagedRequest.PageNumber = 1;
                pagedRequest.PageSize = pageItems.Count;
            }

            IList<TDestination> mapped = new List<TDestination>();
            foreach (var item in pageItems)
            {
                mapped.Add(mapper.Map<TDestination>(item));
            }

            var result = new PagedResultDTO
            {
                PageNumber = pagedRequest.PageNumber,
                PageSize = pagedRequest.PageSize,
                TotalCount = totalCount
            };
            result.TotalPages = (int)Math.Ceiling((double)totalCount / pagedRequest.PageSize.Value);
            result.List = mapped;
            return result;
        }
    }
}
