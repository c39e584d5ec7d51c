/*
 * Wraps a repository and loads its list lazily on the first GetList. The list is then cached in
 * memory for later calls on the same service.
 */
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr.Interfaces;
using Ion.Sdk.Ddr.Models.Base;

namespace Ion.Sdk.Ddr.Service
{
    /// <summary>
    /// IoLogicService
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <seealso cref="IIoLogicService{T}" />
    /// <inheritdoc/>
    public class IoLogicService<T> : IIoLogicService<T>
        where T : IBaseModel
    {
        private readonly IBaseSerialializerRepository<T> _repoService;
        private readonly object _locker = new object();
        private readonly List<T> _list = new List<T>();
        private volatile bool _loaded;

        public IoLogicService(IBaseSerialializerRepository<T> repo)
        {
            _repoService = repo;
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <returns></returns>
        public List<T> GetList()
        {
            return LoadList();
        }

        private List<T> LoadList()
        {
            if (!_loaded)
                lock (_locker)
                {
                    // Deserializes only into an empty list; a null repository leaves the list
                    // empty.
                    if (!_list.Any()) _repoService?.BinaryDeserialize(_list);
                    // An empty result leaves _loaded false, so each later call takes the lock and
                    // tries again.
                    _loaded = _list.Any();
                }

            return _list;
        }
    }
}
