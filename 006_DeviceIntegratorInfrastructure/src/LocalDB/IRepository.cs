/*
 * Disposable repository over class models. It offers listing, single and multiple lookup through
 * plain delegate predicates, loading of related entities, and insert, delete and attach. Save is a
 * separate call.
 */
using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public interface IRepository<TModel> : IDisposable
        where TModel : class
    {
        IEnumerable<TModel> All();

        TModel Find(Func<TModel, bool> predicate);

        IEnumerable<TModel> Filter(Func<TModel, bool> predicate);

        void LoadRelatedEntities<T0>(T0 entity);

        void Insert(TModel model);

        void Delete(TModel model);

        void Attach(TModel model);

        void Save();
    }
}
