/*
 * Forwards saving, deleting and listing of whole-body info records to a new DbBody270Info on every
 * call and returns its result unchanged. The filtered list overload passes the where text straight
 * through.
 */
using Bmb05106DAL;
using Bmb05106Models;
using System.Collections.Generic;
using System.Data;

namespace Bmb05106BLL
{
    public class Body270InfoBll
    {

        public bool AddBody270Info(Body270Info body270Info)
            => new DbBody270Info().AddBody270Info(body270Info);


        public bool DelBody270Info(string userId)
            => new DbBody270Info().DelBody270Info(userId);

        public int DelBody270InfoAll()
            => new DbBody270Info().DelBody270InfoAll();


        public List<Body270Info> GetBody270Infos()
            => new DbBody270Info().GetBody270InfoList();

        public List<Body270Info> GetBody270Infos(string where)
            => new DbBody270Info().GetBody270InfoList(where);


        /// <summary>
        /// Unlike the list overload, this always supplies an empty filter string.
        /// </summary>
        public DataSet GetBody270InfoDataSet()
            => new DbBody270Info().GetBody270InfoDataSet(string.Empty);

    }
}
