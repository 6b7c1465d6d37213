/*
 * Identifies a CPU image by name and version triple and records its source. Version checks pack
 * the triple into one comparable integer.
 */
using System;

namespace Sharp.Domain.Models
{
   [Serializable]
   public class CpuInfo
   {
      public enum Type
      {
         File = 0,
         CpuFile = 1,
         /// <summary>
         /// Takes the implicit value 2.
         /// </summary>
         Cpu,
      }
      /// <summary>
      /// Model is set to 1 only here; the name-only constructor leaves it at 0.
      /// </summary>
      public CpuInfo(string nome, int majorVersion, int minorVersion, int patchVersion, Type sourceType)
      {
         this.Name = nome;
         this.MajorVersion = majorVersion;
         this.MinorVersion = minorVersion;
         this.PatchVersion = patchVersion;
         this.SourceType = sourceType;
         this.Model = 1;
      }
      public CpuInfo(string nome)
      {
         //Sempre usa essa versão máxima para leitura de arquivos
         this.Name = nome;
         this.MajorVersion = Common.Constants.Sharp.LastVersion.Major;
         this.MinorVersion = Common.Constants.Sharp.LastVersion.Minor;
         this.PatchVersion = Common.Constants.Sharp.LastVersion.Patch;
         this.SourceType = Type.File;
      }
      public string Name { get; }
      public int MajorVersion { get; }
      public int MinorVersion { get; }
      public int PatchVersion { get; }
      public int Serial { get; set; }
      public Type SourceType { get; }
      public int Model { get; }

      /// <summary>
      /// Patch is joined with a slash, e.g. 0.5.9 gives "0.5/9".
      /// </summary>
      public string GetVersionString() => $"{MajorVersion}.{MinorVersion}/{PatchVersion}";

      public bool IsSupported()
      {
         // True for exactly 0.6.0, for any negative major, or for major 0 with minor up to 5. E.g.
         // 0.5.20 passes, while 0.6.1 and 1.0.0 do not.
         if(MajorVersion == 0 && MinorVersion == 6 && PatchVersion == 0) return true;
         if(0 > MajorVersion) return true;
         if(MajorVersion == 0 && 5 >= MinorVersion) return true;
         return false;
      }

      public bool CanAdjustClock() => this.Version >= CpuInfo.VersionToInt(0, 5, 13);

      public int Version => CpuInfo.VersionToInt(MajorVersion, MinorVersion, PatchVersion);
      public static int VersionToInt(int Major, int Minor, int patch)
      {
         // Ordering holds only while Minor and Patch stay within 0 to 99; e.g. 0.5.13 gives 513.
         return Major * 10000 + Minor * 100 + patch;
      }
      static public int V0_5_9 => CpuInfo.VersionToInt(0, 5, 9);
   }
}
