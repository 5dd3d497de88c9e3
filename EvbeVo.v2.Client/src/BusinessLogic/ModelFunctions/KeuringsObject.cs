/*
 * Builds local storage paths for photos of inspection results, inspection objects and annotation
 * maps, and tells parent objects from child objects by category. Every path nests under
 * "Documentbeheer/(relatieId)" below a root obtained from IFileHelper.GetLocalFilePath(""). The
 * composed path is then passed through GetLocalFilePath once more, and that result is returned.
 * The async helpers take the file helper as a parameter or resolve it from the IoC container.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using Caliburn.Micro;

namespace EvbeVo.v2.Client.BusinessLogic.ModelFunctions
{
    [Obsolete]
	public static class KeuringsObject
	{
		#region Path helpers
		public static async Task<string> GetBevindingPhotoPath(IFileHelper fileHelper, Guid relatieId, Guid bevindingId)
		{
            Guid _relatieId = relatieId;
            string filename = bevindingId.ToString() + ".jpg";
            string localFilePath = "";
            string localFilePath2 = await fileHelper.GetLocalFilePath("");
            localFilePath = KeuringsObject.GetKeuringsResultaatPath(_relatieId, localFilePath2) + "/" + filename;
            return await fileHelper.GetLocalFilePath(localFilePath);
        }

		public static string GetKeuringsResultaatPath(Guid relatieId, string pathRoot)
		{
			var relatiePath = GetRelatiePath(relatieId, pathRoot);

			var pictureDir = Path.Combine(relatiePath, "Foto - KeuringsResultaat");

			return pictureDir;
		}

		/// <summary>
		/// Example: root R and relatieId G give Path.Combine(R, "Documentbeheer", "(G)"), with the
		/// guid in its default hyphenated form inside parentheses.
		/// </summary>
		public static string GetRelatiePath(Guid relatieId, string pathRoot)
		{
			string path = Path.Combine(pathRoot, "Documentbeheer");
			string relatiePath = "(" + relatieId.ToString() + ")";
			return Path.Combine(path, relatiePath);
		}

		public static async Task<string> GetKeuringsObjectPath(Guid relatieId, Guid keuringsObjectId)
		{
            Guid _relatieId = relatieId;
            IFileHelper iFileHelper = IoC.Get<IFileHelper>((string)null);
            string filename = keuringsObjectId.ToString() + ".jpg";
            IFileHelper iFileHelper2 = IoC.Get<IFileHelper>((string)null);
            string localFilePath = string.Empty;
            string localFilePath2 = await iFileHelper2.GetLocalFilePath("");
            // The subfolder and file name are appended with a literal "/" rather than
            // Path.Combine, e.g. ".../(G)/Foto - KeuringsObjecten/K.jpg".
            localFilePath = KeuringsObject.GetRelatiePath(_relatieId, localFilePath2) + "/Foto - KeuringsObjecten/" + filename;
            return await iFileHelper.GetLocalFilePath(localFilePath);
        }

		public static async Task<string> GetKeuringsObjectAnnotationMapPath(Guid relatieId, Guid annotationMapId)
		{
            Guid _relatieId = relatieId;
            IFileHelper iFileHelper = IoC.Get<IFileHelper>((string)null);
            string filename = annotationMapId.ToString() + ".jpg";
            IFileHelper iFileHelper2 = IoC.Get<IFileHelper>((string)null);
            string localFilePath = string.Empty;
            string localFilePath2 = await iFileHelper2.GetLocalFilePath("");
            localFilePath = KeuringsObject.GetRelatiePath(_relatieId, localFilePath2) + "/Foto - Annotationmaps/" + filename;
            return await iFileHelper.GetLocalFilePath(localFilePath);
        }
		#endregion

		#region Workflow actions

		/// <summary>
		/// A child needs a parent id and a category listed as a SubObjectCategorieId.
		/// IsParentObject instead matches CategorieId and requires no parent, so an object can be
		/// neither.
		/// </summary>
		public static bool IsChildObject(IDataService dataService, Domain.Entities.KeuringsObject ko)
		{
			return ko.Parentid != null && dataService.SubObjectCategories.Any(x => x.SubObjectCategorieId == ko.Categorieid);
		}

		public static bool IsParentObject(IDataService dataService, Domain.Entities.KeuringsObject ko)
		{
			if (dataService.SubObjectCategories.Any(x => x.CategorieId == ko.Categorieid))
			{
				return ko.Parentid == null;
			}

			return false;
		}

		#endregion

	}
}
