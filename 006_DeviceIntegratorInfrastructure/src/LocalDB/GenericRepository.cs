/*
 * Wraps one DiLocalDbContext, created at construction and disposed with the repository, and gives
 * typed access to a single entity set. Insert, Delete and Attach only change tracked state;
 * nothing reaches the database until Save.
 */
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using Microsoft.EntityFrameworkCore;
using System.Collections;
using System.Reflection;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public class GenericRepository<TModel> : IRepository<TModel>, IDisposable
               where TModel : class
    {
        private readonly DiLocalDbContext _context;

        public GenericRepository(IDataContextFactory contextFactory)
        {
            _context = contextFactory.Create();

        }

        public IEnumerable<TModel> All()
        {
            return _context.Set<TModel>().AsEnumerable();
        }

        public TModel Find(Func<TModel, bool> predicate)
        {
            // The predicate is a delegate, not an expression, so rows are read from the table and
            // filtered in memory. Filter does the same and stays lazy, so the context must still
            // be alive when its result is enumerated.
            var entity = _context.Set<TModel>().FirstOrDefault(predicate);
            if (entity == null)
                return null;

            LoadRelatedEntities(entity);
            return entity;
        }

        public IEnumerable<TModel> Filter(Func<TModel, bool> predicate)
        {
            return _context.Set<TModel>().Where(predicate);
        }

        public void Insert(TModel model)
        {
            _context.Set<TModel>().Add(model);
        }

        public void Delete(TModel model)
        {
            _context.Set<TModel>().Remove(model);
        }

        public void Attach(TModel model)
        {
            _context.Set<TModel>().Attach(model);

        }

        public void Save()
        {
            _context.SaveChanges();
        }

        public void LoadRelatedEntities<T0>(T0 entity)
        {
            if (entity is null)
                return;

            // Uses the static type T0 and picks every property whose type implements the
            // non-generic ICollection, such as List<T>. Each of those properties is then loaded by
            // name from the database.
            var properties = typeof(T0).GetProperties().Where(p => typeof(ICollection).IsAssignableFrom(p.PropertyType));
            foreach (var property in properties)
            {
                _context.Entry((object)entity).Collection(property.Name).Load();
            }
        }

        public void Dispose()
        {
            _context?.Dispose();
        }
    }
}
