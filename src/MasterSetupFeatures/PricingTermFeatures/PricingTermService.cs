/*
 * Reads and writes pricing terms through AppDbContext. Every read goes through GetQuery, which
 * drops rows with DelFg set unless asked otherwise. It also left-joins Products and ProductUnits,
 * so a term with no matching product or unit still appears with empty code, name and unit name.
 * Create and update check the request model's data annotations through Validate and stop at the
 * first message. Delete only sets DelFg, so a deleted term stays in the table and shows up again
 * in the paginated list when IncludeDeleted is true.
 */
using Database.AppDbContextModels;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;
using System.ComponentModel.DataAnnotations;

namespace Domain.Features.MasterSetupFeatures.PricingTermFeatures
{
    public class PricingTermService : IPricingTermService
    {
        private readonly AppDbContext _context;
        /// <summary>
        /// Supplies the CurrentMyanmarDateTime value stamped on each write.
        /// </summary>
        private readonly IBaseService _baseService;

        public PricingTermService(AppDbContext context, IBaseService baseService)
        {
            _context = context;
            _baseService = baseService;
        }

        public async Task<Result<List<PricingTermResponseModel>>> GetAllPricingTermsAsync()
        {
            // Newest EffectiveDate comes first, and Id orders terms that share a date so repeated
            // calls return them in the same order. An empty table yields an empty list with
            // Success, not NotFound.
            var terms = await GetQuery()
                .OrderByDescending(x => x.EffectiveDate)
                .ThenBy(x => x.Id)
                .ToListAsync();
            return Result<List<PricingTermResponseModel>>.Success(terms, "Success");
        }

        public Task<Result<PagingResponse<PricingTermResponseModel>>> GetPagination(PricingTermListRequestModel request)
        {
            // Search, then sort, then page, as the other lists do.
            var query = GetQuery(request.IncludeDeleted);
            query = query.Search(request.PageSetting, GetSearchableColumns());
            query = query.Sort(request.PageSetting);
            // Nothing is awaited: the paged result is wrapped in a completed task.
            return Task.FromResult(query.ToPageResponse(request.PageSetting));
        }

        public async Task<Result<PricingTermResponseModel>> GetPricingTermByIdAsync(int id)
        {
            // Only non-deleted rows are searched, so a term with DelFg set answers NotFound even
            // though its row remains.
            var term = await GetQuery().FirstOrDefaultAsync(x => x.Id == id);
            if (term == null)
            {
                return Result<PricingTermResponseModel>.NotFoundError("{0} is not found.".Format("Pricing Term"));
            }
            return Result<PricingTermResponseModel>.Success(term, "Success");
        }

        public async Task<Result<PricingTermResponseModel>> CreatePricingTermAsync(PricingTermRequestModel request)
        {
            var validationMessage = Validate(request);
            if (validationMessage != null)
            {
                return Result<PricingTermResponseModel>.ValidationError(validationMessage);
            }

            // Mapster builds a new PricingTerm and copies the request's same-named properties onto
            // it.
            var entity = request.Adapt<PricingTerm>();
            // CreatedDate and DelFg are set after mapping, so whatever the request carried for
            // them is replaced.
            entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
            entity.DelFg = false;
            // AddAsync only starts tracking the entity; the insert reaches the database at
            // SaveChangesAsync.
            await _context.PricingTerms.AddAsync(entity);
            await _context.SaveChangesAsync();
            return Result<PricingTermResponseModel>.Success("{0} is created successfully.".Format("Pricing Term"));
        }

        public async Task<Result<PricingTermResponseModel>> UpdatePricingTermAsync(PricingTermRequestModel request)
        {
            // Validation runs before the lookup, so an invalid request fails without a database
            // query.
            var validationMessage = Validate(request);
            if (validationMessage != null)
            {
                return Result<PricingTermResponseModel>.ValidationError(validationMessage);
            }

            // A deleted or unknown id gives NotFound, which is why deleting and then updating the
            // same term fails.
            var entity = await _context.PricingTerms.FirstOrDefaultAsync(x => x.Id == request.Id && !x.DelFg);
            if (entity == null)
            {
                return Result<PricingTermResponseModel>.NotFoundError("{0} is not found.".Format("Pricing Term"));
            }

            // Copies onto the tracked entity in place: every property the request shares by name
            // with PricingTerm is overwritten, whatever value it holds, before ModifiedDate is
            // stamped.
            request.Adapt(entity);
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            // The entity is already tracked, so Update marks every column as modified and the save
            // writes the whole row.
            _context.PricingTerms.Update(entity);
            await _context.SaveChangesAsync();
            return Result<PricingTermResponseModel>.Success("{0} is updated successfully.".Format("Pricing Term"));
        }

        public async Task<Result<PricingTermResponseModel>> DeletePricingTermAsync(int id)
        {
            // Deleting the same id twice gives NotFound the second time, because this lookup skips
            // flagged rows.
            var entity = await _context.PricingTerms.FirstOrDefaultAsync(x => x.Id == id && !x.DelFg);
            if (entity == null)
            {
                return Result<PricingTermResponseModel>.NotFoundError("{0} is not found.".Format("Pricing Term"));
            }

            entity.DelFg = true;
            entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
            _context.PricingTerms.Update(entity);
            await _context.SaveChangesAsync();
            return Result<PricingTermResponseModel>.Success("{0} is deleted successfully.".Format("Pricing Term"));
        }

        #region Private method
        /// <summary>
        /// The controller binds the body as an object, so MVC never checks the request model's
        /// attributes; they are checked here and the first message is answered.
        /// </summary>
        private static string? Validate(PricingTermRequestModel request)
        {
            var results = new List<ValidationResult>();
            // Passing true makes TryValidateObject check every attribute, not only Required; its
            // bool result is ignored because the results list says the same.
            Validator.TryValidateObject(request, new ValidationContext(request), results, true);
            // A request with two invalid fields reports only the first message; null means nothing
            // was collected.
            return results.FirstOrDefault()?.ErrorMessage;
        }

        private static List<string> GetSearchableColumns()
        {
            // These are response-model names, so the search can match the joined product and unit
            // columns; nameof makes a renamed property fail the build instead of the search.
            return [nameof(PricingTermResponseModel.ProductCode), nameof(PricingTermResponseModel.ProductName),
                nameof(PricingTermResponseModel.UnitName), nameof(PricingTermResponseModel.Remark)];
        }

        private IQueryable<PricingTermResponseModel> GetQuery(bool includeDeleted = false)
        {
            var query = _context.PricingTerms.AsQueryable();
            if (!includeDeleted)
            {
                // The DelFg filter is applied before the joins and looks only at the term, never
                // at product or unit flags.
                query = query.Where(x => !x.DelFg);
            }
            // join into followed by DefaultIfEmpty is LINQ's left outer join: a term with
            // ProductId 7 and no product 7 still yields one row. The null checks then give empty
            // strings instead of null, and a unit with DelFg set still supplies its name.
            return from x in query
                   join p in _context.Products on x.ProductId equals p.Id into products
                   from p in products.DefaultIfEmpty()
                   join u in _context.ProductUnits on x.UnitId equals u.Id into units
                   from u in units.DefaultIfEmpty()
                   select new PricingTermResponseModel
                   {
                       // The projection runs inside the query, so EF Core selects only these
                       // columns, and callers still get an IQueryable they can search, sort and
                       // page in SQL.
                       Id = x.Id,
                       ProductId = x.ProductId,
                       ProductCode = p != null ? p.ProductCode : string.Empty,
                       ProductName = p != null ? p.ProductName : string.Empty,
                       UnitId = x.UnitId,
                       UnitName = u != null ? u.UnitName : string.Empty,
                       OriginalPrice = x.OriginalPrice,
                       RetailPrice = x.RetailPrice,
                       WholesalePrice = x.WholesalePrice,
                       DistributionPrice = x.DistributionPrice,
                       EffectiveDate = x.EffectiveDate,
                       Remark = x.Remark,
                       DelFg = x.DelFg,
                       CreatedDate = x.CreatedDate,
                       CreatedBy = x.CreatedBy,
                       ModifiedDate = x.ModifiedDate,
                       ModifiedBy = x.ModifiedBy
                   };
        }
        #endregion
    }
}
