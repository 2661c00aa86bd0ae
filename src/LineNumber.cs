/*
 * Serializable data shapes. ResultModel wraps any reference-type payload with type and mac
 * strings. BigNumnberModel holds two lists: start and end number pairs, and waybill prefix and
 * length pairs. Every value is kept as a string.
 */
using NORRAREL.Automation.Model;
using System;
using System.Collections.Generic;

namespace NORRAREL.Automation.AcceptData
{
    [Serializable]
    public class ResultModel<T> where T : class
    {
        public string type { get; set; }

        public string mac { get; set; }

        public T data { get; set; }

    }

    [Serializable]
    public class BigNumnberModel
    {
        public List<MaterialCompressModel> materialCompress { get; set; }

        public List<WaybillSpecialModel> waybillSpecial { get; set; }
    }

    [Serializable]
    public class MaterialCompressModel
    {
        public string startNo { get; set; }

        public string endNo { get; set; }
    }

    [Serializable]
    public class WaybillSpecialModel
    {
        public string prefix { get; set; }

        public string waybillLength { get; set; }
    }
}
