/*
 * Keeps one table from result column types to XML mapper instances, built on first access to
 * Instance, and returns the mapper for a requested column type. The constructor adds three fixed
 * entries, and nothing writes to the table afterwards.
 */
using Belrera.DMSIntegration.Data;
using System;
using System.Collections.Generic;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public class LanromexXmlMapperFactory
    {
        /// <summary>
        /// Lazy in its default mode builds the factory at most once, even when several threads read
        /// Instance at the same time.
        /// </summary>
        private static Lazy<LanromexXmlMapperFactory> _instance = new Lazy<LanromexXmlMapperFactory>(() => { return new LanromexXmlMapperFactory(); });

        public static LanromexXmlMapperFactory Instance
        {
            get { return _instance.Value; }
        }

        Dictionary<Type, ILanromexXmlMapper> _mappers = new Dictionary<Type, ILanromexXmlMapper>();

        LanromexXmlMapperFactory()
        {
            RegisterCustomerInquiryMapping();
            RegisterPartInquiryMapping();
            RegisterOrderTransferMapping();
        }

        void RegisterCustomerInquiryMapping()
        {
            _mappers[typeof(CustomerResultTableColumns)] = new CustomerInquiryMapper();
        }

        void RegisterPartInquiryMapping()
        {
            _mappers[typeof(PartResultTableColumns)] = new PartInquiryMapper();
        }

        void RegisterOrderTransferMapping()
        {
            _mappers[typeof(OrderTransferResultTableColumns)] = new OrderTransferMapper();
        }

        public ILanromexXmlMapper Create<T>()
        {
            ILanromexXmlMapper mapper = null;
            // An unregistered T leaves mapper null, so callers get null rather than an exception;
            // each call returns the same shared instance.
            _mappers.TryGetValue(typeof(T), out mapper);
            return mapper;
        }


    }
}
