using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADODB
{
    /// <summary>
    /// The GUID and DispIds must match the ADO type library. TypeIdentifier makes this local
    /// declaration type-equivalent to the library's own interface.
    /// </summary>
    [Guid("00000515-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("ConnectionString")]
    [ComImport]
    [TypeIdentifier]
    public interface Connection15 : _ADO
    {
        [DispId(0)]
        string ConnectionString
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    /// <summary>
    /// COM interop does not carry interface inheritance into the vtable, so derived interfaces
    /// redeclare inherited members with new and the same DispId.
    /// </summary>
    [Guid("00000550-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("ConnectionString")]
    [ComImport]
    [TypeIdentifier]
    public interface _Connection : Connection15
    {
        //
        // Resumen:
        //     Propiedad que se utiliza para establecer o devolver cadena de conexión de un
        //     objeto Connection.
        //
        // Valor de la propiedad:
        //     Cadena de texto que contiene los parámetros de establecimiento de conexión.
        [DispId(0)]
        new string ConnectionString
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Close();

        /// <summary>
        /// RecordsAffected comes back as a VARIANT, so read it as object before converting.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        Recordset Execute([In] [MarshalAs(UnmanagedType.BStr)] string CommandText,
            [MarshalAs(UnmanagedType.Struct)] [Optional] out object RecordsAffected, [In] int Options = -1);

        /// <summary>
        /// Members bind by DispId. When adding members, copy their numbers from the type library
        /// rather than choosing new ones.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Open([In] [MarshalAs(UnmanagedType.BStr)] string ConnectionString = "",
            [In] [MarshalAs(UnmanagedType.BStr)] string UserID = "", [In] [MarshalAs(UnmanagedType.BStr)] string Password = "",
            [In] int Options = -1);

        [DispId(18)]
        int State
        {
            [DispId(18)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [Guid("00000500-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("Description")]
    [ComImport]
    [TypeIdentifier]
    public interface Error
    {
        //
        // Resumen:
        //     Devuelve el mensaje de error.
        //
        // Valor de la propiedad:
        //     Cadena de texto.
        [DispId(0)]
        string Description
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [Guid("0000054C-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("Value")]
    [ComImport]
    [TypeIdentifier]
    public interface Field20 : _ADO
    {
        //
        // Resumen:
        //     Establece o devuelve los datos de un campo.
        //
        // Valor de la propiedad:
        //     Datos o información de un objeto Field.
        [DispId(0)]
        object Value
        {
            // Value is a VARIANT. A database NULL arrives as DBNull.Value rather than null, so
            // test for it before casting.
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    [Guid("00000569-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("Value")]
    [ComImport]
    [TypeIdentifier]
    public interface Field : Field20
    {
        //
        // Resumen:
        //     Establece o devuelve los datos de un campo.
        //
        // Valor de la propiedad:
        //     Datos o información de un objeto Field.
        [DispId(0)]
        new object Value
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    [Guid("00000564-0000-0010-8000-00AA006D2EA4")]
    [ComImport]
    [TypeIdentifier]
    public interface Fields : Fields20
    {
        //
        // Resumen:
        //     Devuelve una referencia a un objeto Field.
        //
        // Valor de la propiedad:
        //     Un objeto Field en una Recordset.
        [DispId(0)]
        Field this[[In] [MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}
