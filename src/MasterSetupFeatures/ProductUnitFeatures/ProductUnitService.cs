/*
 * Manages product units: full listing, paged search, lookup by id, creation, update, soft deletion
 * and dropdown lists, all against the ProductUnits set of the injected database context. Rows are
 * never removed; a DelFg flag hides them, and every read here filters flagged rows out except
 * paged search with IncludeDeleted set. Creation draws its unit code from the serial tracker
 * inside a transaction, while update checks code uniqueness through IsDuplicate before writing.
 * Timestamps come from the base service's CurrentMyanmarDateTime, and every outcome other than an
 * exception is wrapped in a Result whose success or error kind tells the caller what happened.
 */
using Database.AppDbContextModels;
using Domain.Features.SerialTrackerFeatures;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Shared;
using Shared.Base;
using Shared.Extensions;
using Shared.Models;

namespace Domain.Features.MasterSetupFeatures.ProductUnitFeatures
{
    public class ProductUnitService : IProductUnitService
    {
        private readonly AppDbContext _context;
        private readonly IBaseService _baseService;
        private readonly ISerialTrackerService _serialTrackerService;

        public ProductUnitService(
            AppDbContext context,
            IBaseService baseService,
            ISerialTrackerService serialTrackerService
            )
        {
            _context = context;
            _baseService = baseService;
            _serialTrackerService = serialTrackerService;
        }

        public async Task<Result<List<ProductUnitResponseModel>>> GetAllUnitsAsync()
        {
            try
            {
                // Ordered by unit code, whereas the dropdown lists order by unit name. Mapster
                // maps the entities only after they are loaded.
                var units = await _context.ProductUnits
                    .Where(r => !r.DelFg)
                    .OrderBy(r => r.UnitCode)
                    .ToListAsync();
                return Result<List<ProductUnitResponseModel>>.Success(units.Adapt<List<ProductUnitResponseModel>>(), "Success");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<Result<PagingResponse<ProductUnitResponseModel>>> GetPagination(ProductUnitListRequestModel request)
        {
            try
            {
                // The query is projected to the response model before search and sort, so the
                // searchable column names refer to response properties, not entity columns.
                var query = GetQuery(request.IncludeDeleted);
                var searchableColumns = GetSearchableColumns();
                // One PageSetting drives search, sort and paging, applied in that order to the
                // projected query.
                query = query.Search(request.PageSetting, searchableColumns);
                query = query.Sort(request.PageSetting);
                return query.ToPageResponse(request.PageSetting);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<ProductUnitResponseModel>> GetUnitByIdAsync(int id)
        {
            try
            {
                // Soft-deleted rows count as absent, so an id that exists with DelFg set still
                // returns NotFoundError.
                var unit = await _context.ProductUnits.FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);
                if (unit == null)
                {
                    return Result<ProductUnitResponseModel>.NotFoundError("{0} is not found.".Format("Product Unit"));
                }
                return Result<ProductUnitResponseModel>.Success(unit.Adapt<ProductUnitResponseModel>(), "Success");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<ProductUnitResponseModel>> CreateUnitAsync(ProductUnitRequestModel request)
        {
            // Opened before the code is generated so the save happens inside it. Any exception is
            // caught, rolled back and rethrown, and returning without commit leaves the
            // transaction to be disposed uncommitted.
            using (IDbContextTransaction transaction = await _context.Database.BeginTransactionAsync())
            {
                try
                {
                    // The callback lets the serial tracker test each candidate against existing
                    // unit codes under the PU prefix. It applies no DelFg filter, so codes held by
                    // soft-deleted rows also count as taken.
                    string code = await _serialTrackerService.GenerateUniqueSerialCodeAsync(
                                "PU",
                            async (code) => await _context.ProductUnits.AnyAsync(x => x.UnitCode == code));

                    // A null or empty code ends the call with BadRequestError before anything is
                    // added.
                    if (string.IsNullOrEmpty(code))
                        return Result<ProductUnitResponseModel>.BadRequestError("Invalid serial tracker code.");

                    request.UnitCode = code;
                    var entity = request.Adapt<ProductUnit>();
                    // Set again after mapping so the entity carries the generated code whatever
                    // the mapping did. CreatedDate and DelFg are likewise forced rather than taken
                    // from the request.
                    entity.UnitCode = code;
                    entity.CreatedDate = _baseService.CurrentMyanmarDateTime;
                    entity.DelFg = false;
                    await _context.ProductUnits.AddAsync(entity);

                    await _context.SaveChangesAsync();
                    await transaction.CommitAsync();
                    // The success result carries only a message, not the created unit or its new
                    // code.
                    return Result<ProductUnitResponseModel>.Success("{0} is created successfully.".Format("Product Unit"));
                }
                catch (Exception ex)
                {
                    await transaction.RollbackAsync();
                    throw;
                }
            }
        }

        public async Task<Result<ProductUnitResponseModel>> UpdateUnitAsync(ProductUnitRequestModel request)
        {
            try
            {
                // The duplicate check runs before the lookup, so a clashing code yields
                // DuplicateRecordError even when the request's own id no longer exists.
                if (await IsDuplicate(request))
                {
                    return Result<ProductUnitResponseModel>.DuplicateRecordError("{0} is already existed.".Format("Unit Code"));
                }

                var entity = await _context.ProductUnits.FirstOrDefaultAsync(r => r.Id == request.Id && !r.DelFg);
                if (entity == null)
                {
                    return Result<ProductUnitResponseModel>.NotFoundError("{0} is not found.".Format("Product Unit"));
                }
                // Mapster copies matching request properties onto the tracked entity, so values in
                // the request, including UnitCode, replace the stored ones.
                request.Adapt(entity);
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                _context.ProductUnits.Update(entity);
                await _context.SaveChangesAsync();
                return Result<ProductUnitResponseModel>.Success("{0} is updated successfully.".Format("Product Unit"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<ProductUnitResponseModel>> DeleteUnitAsync(int id)
        {
            try
            {
                var entity = await _context.ProductUnits.FirstOrDefaultAsync(r => r.Id == id && !r.DelFg);
                if (entity == null)
                {
                    return Result<ProductUnitResponseModel>.NotFoundError("{0} is not found.".Format("Product Unit"));
                }
                entity.ModifiedDate = _baseService.CurrentMyanmarDateTime;
                // Only DelFg and ModifiedDate change; the row stays. Afterwards GetUnitByIdAsync,
                // update and a second delete on the same id all return NotFoundError.
                entity.DelFg = true;
                _context.ProductUnits.Update(entity);
                await _context.SaveChangesAsync();
                return Result<ProductUnitResponseModel>.Success("{0} is deleted successfully.".Format("Product Unit"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListAsync()
        {
            try
            {
                var units = await _context.ProductUnits
                    .Where(x => !x.DelFg)
                    .OrderBy(x => x.UnitName)
                    .Select(x => new UnitLookupResponseModel
                    {
                        Id = x.Id,
                        UnitCode = x.UnitCode,
                        UnitNameEng = x.UnitNameEng,
                        UnitName = x.UnitName,
                        Symbol = x.Symbol
                    })
                    .ToListAsync();
                return Result<List<UnitLookupResponseModel>>.Success(units, "Success");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<Result<List<UnitLookupResponseModel>>> GetUnitDropdownListByTypeAsync(string type)
        {
            try
            {
                // Same projection as the unfiltered dropdown, narrowed to units whose Type exactly
                // equals the argument.
                var units = await _context.ProductUnits
                    .Where(x => !x.DelFg && x.Type == type)
                    .OrderBy(x => x.UnitName)
                    .Select(x => new UnitLookupResponseModel
                    {
                        Id = x.Id,
                        UnitCode = x.UnitCode,
                        UnitNameEng = x.UnitNameEng,
                        UnitName = x.UnitName,
                        Symbol = x.Symbol
                    })
                    .ToListAsync();
                return Result<List<UnitLookupResponseModel>>.Success(units, "Success");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #region Private method
        /// <summary>
        /// Compares codes after trimming and lower-casing both sides, so " Kg " matches "KG", and
        /// only rows that are not soft-deleted count. For an update with Id 5, row 5 itself is
        /// excluded, so keeping the unit's own code is not a clash. With Id 0, every live row is
        /// checked.
        /// </summary>
        private async Task<bool> IsDuplicate(ProductUnitRequestModel requestModel)
        {
            var query = _context.ProductUnits
                .Where(x => !x.DelFg && (x.UnitCode.Trim().ToLower() == requestModel.UnitCode.Trim().ToLower()));
            if (requestModel.Id > 0)
            {
                query = query.Where(x => x.Id != requestModel.Id);
            }
            return await query.AnyAsync();
        }

        private List<string> GetSearchableColumns()
        {
            // Names of response properties handed to Search as the columns for keyword matching.
            // Id, Type and the audit fields are not among them.
            return [nameof(ProductUnitResponseModel.UnitCode), nameof(ProductUnitResponseModel.UnitNameEng),
                nameof(ProductUnitResponseModel.UnitName), nameof(ProductUnitResponseModel.Symbol),
                nameof(ProductUnitResponseModel.Description), nameof(ProductUnitResponseModel.Remark)];
        }

        private IQueryable<ProductUnitResponseModel> GetQuery(bool includeDeleted = false)
        {
            var query = _context.ProductUnits.AsQueryable();
            if (!includeDeleted)
            {
                query = query.Where(x => !x.DelFg);
            }
            // The projection runs inside the query, so only these columns are selected. A null
            // CreatedBy on the entity becomes 0, while ModifiedBy stays nullable.
            return query.Select(x => new ProductUnitResponseModel()
            {
                Id = x.Id,
                Type = x.Type,
                UnitCode = x.UnitCode,
                UnitNameEng = x.UnitNameEng,
                UnitName = x.UnitName,
                Symbol = x.Symbol,
                Description = x.Description,
                Remark = x.Remark,
                DelFg = x.DelFg,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy ?? 0,
                ModifiedDate = x.ModifiedDate,
                ModifiedBy = x.ModifiedBy
            });
        }
        #endregion
    }
}
