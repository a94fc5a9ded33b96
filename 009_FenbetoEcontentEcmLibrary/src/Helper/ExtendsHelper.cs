using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbeto.Econtent.Ecm.Library.Helper
{
    /// <summary>
    /// Extensões de conversão dos valores lidos do banco de dados e das configurações.
    /// </summary>
    public static class ExtendsHelper
    {
        /// <summary>
        /// Converte o texto em inteiro; 0 quando não for um número.
        /// </summary>
        public static int ToInt(this string value)
        {
            int result;
            int.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Forma de chamada direta (using static).
        /// </summary>
        public static int ToInt(object value) => ToInt(value?.ToString());

        /// <summary>
        /// Converte o texto em long; 0 quando não for um número.
        /// </summary>
        public static long ToLong(this string value)
        {
            long result;
            long.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Converte o texto em short; 0 quando não for um número.
        /// </summary>
        public static short ToShort(this string value)
        {
            short result;
            short.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Converte o texto ("1", "0", "true", "false") em booleano; false quando vazio.
        /// </summary>
        public static bool ToBoolean(this string value) => ToBoolean(value, false);

        /// <summary>
        /// Converte o texto ("1", "0", "true", "false") em booleano; o valor padrão quando não for possível.
        /// </summary>
        public static bool ToBoolean(this string value, bool defaultValue)
        {
            bool result;
            long number;

            if (bool.TryParse(value, out result))
                return result;

            if (long.TryParse(value, out number))
                return number != 0;

            return defaultValue;
        }

        /// <summary>
        /// Converte o texto em data; DateTime.MinValue quando não for uma data.
        /// </summary>
        public static DateTime ToDateTime(this string value)
        {
            DateTime result;
            DateTime.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Converte o texto em inteiro; null quando vazio ou não for um número.
        /// </summary>
        public static int? ToNullableInt(this string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : (int?)null;
        }

        /// <summary>
        /// Converte o texto em data; null quando vazio ou não for uma data.
        /// </summary>
        public static DateTime? ToNullableDateTime(this string value)
        {
            DateTime result;
            return DateTime.TryParse(value, out result) ? result : (DateTime?)null;
        }

        /// <summary>
        /// "Ou" binário dos valores selecionados (soma das posições de permissão de um grupo).
        /// </summary>
        public static int BitwiseOr<T>(this IEnumerable<T> source, Func<T, int> selector)
        {
            return source.Aggregate(0, (result, item) => result | selector(item));
        }

        /// <summary>
        /// Converte o objeto para o tipo (anônimo) do modelo informado.
        /// </summary>
        public static T Cast<T>(this T typeHolder, object x) => GeneralHelper.Cast(typeHolder, x);
    }
}
