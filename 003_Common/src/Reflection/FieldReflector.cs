/*
 * Wraps field reflection behind factories. TypeReflectorFactory turns a Type, or an instance's
 * runtime type, into a TypeReflector. The TypeReflector lists fields through IType and passes them
 * to FieldReflectorFactory, which wraps each FieldInfo through IFieldInfoFactory in a
 * FieldReflector. A FieldReflector answers type-match questions and reads the field's value from a
 * given instance.
 */
using System;
using System.Linq;
using System.Reflection;
using Common.Adapter;
using Common.Reflection;

namespace Common.Reflection
{
    public class FieldReflector: IFieldReflector
    {
        private readonly IFieldInfo _fieldInfo;
        
        public FieldReflector(IFieldInfo fieldInfo)
        {
            _fieldInfo = fieldInfo;
        }

        public bool HasType(Type type)
        {
            // Exact match only; a field whose type derives from type gives false here, so use
            // HasSubTypeOf for that case.
            return _fieldInfo.FieldType == type;
        }

        public bool HasSubTypeOf(Type type)
        {
            // Strict subclass test: it is false when the field type equals type, and IsSubclassOf
            // ignores implemented interfaces. HasType and HasSubTypeOf together cover
            // equal-or-derived classes.
            return _fieldInfo.FieldType.IsSubclassOf(type);
        }

        public object GetValue(object instance)
        {
            return _fieldInfo.GetValue(instance);
        }
    }
    
    public class FieldReflectorFactory : IFieldReflectorFactory 
    {
        private readonly IFieldInfoFactory _fieldInfoFactory;
        
        public FieldReflectorFactory(IFieldInfoFactory fieldInfoFactory)
        {
            _fieldInfoFactory = fieldInfoFactory;
        }
        
        public IFieldReflector CreateFieldReflector(FieldInfo fieldInfo)
        {
            return new FieldReflector(_fieldInfoFactory.CreateFieldInfo(fieldInfo));
        }

        public IFieldReflector[] CreatefFieldReflectors(FieldInfo[] fieldInfos)
        {
            // Keeps input order, with one reflector per element; empty input gives an empty array.
            return fieldInfos.Select(CreateFieldReflector).ToArray();
        }
    }

    public class TypeReflector : ITypeReflector
    {
        private readonly IFieldReflectorFactory _fieldReflectorFactory;
        private readonly IType _type;
        
        public TypeReflector(IFieldReflectorFactory fieldReflectorFactory, IType type)
        {
            _fieldReflectorFactory = fieldReflectorFactory;
            _type = type;
        }

        public IFieldReflector[] GetFieldReflectors()
        {
            return _fieldReflectorFactory.CreatefFieldReflectors(_type.GetFields());
        }

        public IFieldReflector[] GetFieldReflectors(BindingFlags bindingFlags)
        {
            return _fieldReflectorFactory.CreatefFieldReflectors(_type.GetFields(bindingFlags));
        }
    }

    public class TypeReflectorFactory : ITypeReflectorFactory
    {
        private readonly ITypeFactory _typeFactory;
        private readonly IFieldReflectorFactory _fieldReflectorFactory;
        
        public TypeReflectorFactory(IFieldReflectorFactory fieldReflectorFactory, ITypeFactory typeFactory)
        {
            _fieldReflectorFactory = fieldReflectorFactory;
            _typeFactory = typeFactory;
        }
        
        public ITypeReflector CreateTypeReflector(Type type)
        {
            return new TypeReflector(_fieldReflectorFactory, _typeFactory.CreateType(type));
        }

        public ITypeReflector GetTypeReflector(object instance)
        {
            // Uses the runtime type, so an object held through a base-typed variable still
            // reflects the derived type's fields.
            return CreateTypeReflector(instance.GetType());
        }
    }
}
