-- Esquema y datos iniciales de MIR (PostgreSQL). Cada tabla lleva el nombre de su entidad en
-- Entities y cada columna el de su propiedad, en minúsculas.

CREATE TABLE usuario (
    codigo smallserial PRIMARY KEY,
    nombre varchar(100) NOT NULL,
    apellidopaterno varchar(100),
    apellidomaterno varchar(100),
    login varchar(50) NOT NULL UNIQUE,
    password varchar(64) NOT NULL
);

CREATE TABLE menu (
    codigo smallserial PRIMARY KEY,
    descripcion varchar(100) NOT NULL,
    padre smallint,
    orden smallint NOT NULL,
    aplicasololectura boolean,
    url varchar(100)
);

CREATE TABLE usuariopermiso (
    codigousuario smallint NOT NULL REFERENCES usuario,
    codigomenu smallint NOT NULL REFERENCES menu,
    escritura boolean NOT NULL,
    lectura boolean NOT NULL,
    PRIMARY KEY (codigousuario, codigomenu)
);

CREATE TABLE secretaria (
    codigo smallserial PRIMARY KEY,
    nombre varchar(150) NOT NULL,
    descripcion varchar(500)
);

CREATE TABLE cargo (
    codigo smallserial PRIMARY KEY,
    nombre varchar(150) NOT NULL,
    descripcion varchar(500)
);

CREATE TABLE dependencia (
    codigo smallserial PRIMARY KEY,
    nombre varchar(150) NOT NULL,
    descripcion varchar(500),
    codigosecretaria smallint NOT NULL REFERENCES secretaria,
    codigousuariotitular smallint REFERENCES usuario,
    codigousuarioenlace smallint REFERENCES usuario
);

CREATE TABLE dependenciaumr (
    codigo smallserial PRIMARY KEY,
    codigodependencia smallint NOT NULL REFERENCES dependencia
);

CREATE TABLE municipio (
    codigo smallserial PRIMARY KEY,
    nombre varchar(150) NOT NULL,
    codigoestado smallint NOT NULL
);

CREATE TABLE anteproyecto (
    codigo smallserial PRIMARY KEY,
    titulo varchar(300) NOT NULL,
    codigodependencia smallint NOT NULL REFERENCES dependencia,
    estatus smallint NOT NULL DEFAULT 0
);

CREATE TABLE archivoanteproyecto (
    codigo serial PRIMARY KEY,
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    archivonombre varchar(260) NOT NULL,
    archivo bytea
);

CREATE TABLE anteproyectocomentario (
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    consecutivo smallint NOT NULL,
    remitente varchar(200) NOT NULL,
    comentarios text NOT NULL,
    nombrearchivo varchar(260),
    archivo bytea,
    estatus boolean NOT NULL DEFAULT false,
    tipo smallint NOT NULL,
    PRIMARY KEY (codigoanteproyecto, consecutivo)
);

CREATE TABLE air (
    codigo serial PRIMARY KEY,
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    tipotramite smallint NOT NULL,
    usuarioactual smallint NOT NULL,
    cuestionario boolean NOT NULL,
    estatus smallint NOT NULL,
    fechacreacion timestamp,
    fechavalidacion timestamp,
    fechadictaminar timestamp,
    fechapublicaciondof timestamp,
    fechaconsultapublica timestamp,
    diascreaciontranscurridos smallint,
    diasvalidaciontranscurridos smallint,
    diasdictamentranscurridos smallint,
    diascuestionariotranscurridos smallint,
    archivonombredictamenparcial varchar(260),
    archivodictamenparcial bytea,
    archivonombredictamenfinal varchar(260),
    archivodictamenfinal bytea,
    archivonombreconstanciapublicidad varchar(260),
    archivoconstanciapublicidad bytea
);

CREATE TABLE comentarioair (
    codigo serial PRIMARY KEY,
    codigoair integer NOT NULL REFERENCES air,
    comentario text NOT NULL,
    fechacomentario timestamp NOT NULL
);

CREATE TABLE exencion (
    codigo smallserial PRIMARY KEY,
    pregunta1 text,
    pregunta2 text,
    publicacion boolean NOT NULL,
    autorizado boolean NOT NULL
);

CREATE TABLE archivoexencion (
    codigo serial PRIMARY KEY,
    codigoexencion smallint NOT NULL REFERENCES exencion,
    archivonombre varchar(260) NOT NULL,
    archivo bytea
);

CREATE TABLE emergencia (
    codigo smallserial PRIMARY KEY,
    pregunta1 text,
    pregunta2 text,
    sector smallint NOT NULL
);

CREATE TABLE respuestaemergencia (
    codigo serial PRIMARY KEY,
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    usuario varchar(50),
    pregunta1 text, pregunta2 text, pregunta3 text, pregunta4 text, pregunta5 text,
    pregunta6 text, pregunta7 text, pregunta8 text, pregunta9 text, pregunta10 text,
    pregunta11 text, pregunta12 text, pregunta13 text,
    pregunta24 text, pregunta25 text, pregunta26 text, pregunta27 text
);

CREATE TABLE archivoemergencia (
    codigo serial PRIMARY KEY,
    codigorespuestaemergencia integer NOT NULL REFERENCES respuestaemergencia,
    archivonombre varchar(260) NOT NULL,
    archivo bytea
);

CREATE TABLE respuestaaltoimpacto (
    codigo serial PRIMARY KEY,
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    usuario varchar(50)
);

CREATE TABLE archivoaltoimpacto (
    codigo serial PRIMARY KEY,
    codigorespuestaaltoimpacto integer NOT NULL REFERENCES respuestaaltoimpacto,
    archivonombre varchar(260) NOT NULL,
    archivo bytea
);

CREATE TABLE respuestaimpactomedio (
    codigo serial PRIMARY KEY,
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    usuario varchar(50)
);

CREATE TABLE archivoimpactomedio (
    codigo serial PRIMARY KEY,
    codigorespuestaimpactomedio integer NOT NULL REFERENCES respuestaimpactomedio,
    archivonombre varchar(260) NOT NULL,
    archivo bytea
);

CREATE TABLE accionregulacionpropuesta (
    codigo serial PRIMARY KEY,
    accion text,
    nombredeltramite text,
    codigocuestionarioaltoimpacto integer REFERENCES respuestaaltoimpacto,
    codigocuestionariomoderadoimpacto integer REFERENCES respuestaimpactomedio,
    codigocuestionarioemergencia integer REFERENCES respuestaemergencia,
    tipo text, vigencia text, mediodepresentacion text, requisitos text, poblacion text,
    ficta text, plazo text, homoclave text, justificacion text
);

CREATE TABLE calculadoraimpacto (
    codigo serial PRIMARY KEY,
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    tiporegulacion smallint NOT NULL,
    tipoordenamiento smallint NOT NULL,
    tipoair smallint NOT NULL,
    tipoaccion smallint NOT NULL
);

CREATE TABLE actualizacionperiodica (
    codigo serial PRIMARY KEY,
    codigoanteproyecto smallint NOT NULL REFERENCES anteproyecto,
    codigoair integer REFERENCES air,
    descripcion text,
    estatus smallint NOT NULL DEFAULT 0,
    usuario varchar(50),
    fecha timestamp NOT NULL
);

CREATE TABLE archivoactualizacion (
    codigo serial PRIMARY KEY,
    codigoactualizacionperiodica integer NOT NULL REFERENCES actualizacionperiodica,
    archivonombre varchar(260) NOT NULL,
    archivo bytea
);

-- Datos iniciales: el usuario admin (contraseña Mir2026!, guardada como SHA-256 en hexadecimal),
-- un renglón de menú por página (los padres no tienen Url; Padre guarda el Orden del padre) y sus permisos.
INSERT INTO usuario (nombre, apellidopaterno, apellidomaterno, login, password)
VALUES ('Administrador', 'del', 'Sistema', 'admin', encode(sha256(convert_to('Mir2026!', 'UTF8')), 'hex'));

INSERT INTO menu (descripcion, padre, orden, aplicasololectura, url) VALUES
    ('Inicio', NULL, 1, true, 'default.aspx'),
    ('Catálogos', NULL, 100, NULL, NULL),
    ('Secretarías', 100, 101, false, 'SecretariaList.aspx'),
    ('Editar secretaría', 100, 102, false, 'SecretariaEdit.aspx'),
    ('Cargos', 100, 103, false, 'CargoList.aspx'),
    ('Editar cargo', 100, 104, false, 'CargoEdit.aspx'),
    ('Dependencias', 100, 105, false, 'DependenciaList.aspx'),
    ('Editar dependencia', 100, 106, false, 'DependenciaEdit.aspx'),
    ('UMR', 100, 107, false, 'UMR.aspx'),
    ('Usuarios', NULL, 200, NULL, NULL),
    ('Lista de usuarios', 200, 201, true, 'UsuarioList.aspx'),
    ('Editar usuario', 200, 202, false, 'UsuariosEdit.aspx'),
    ('Permisos de usuario', 200, 203, false, 'UsuarioPermisosEditar.aspx'),
    ('Anteproyectos', NULL, 300, NULL, NULL),
    ('Lista de anteproyectos', 300, 301, true, 'AnteproyectoList.aspx'),
    ('Editar anteproyecto', 300, 302, false, 'AnteproyectoEdit.aspx'),
    ('Dictamen', 300, 303, false, 'DictamenEdit.aspx'),
    ('Comentarios', 300, 304, true, 'ComentarioList.aspx'),
    ('Editar comentario', 300, 305, false, 'ComentarioEdit.aspx'),
    ('AIR', NULL, 400, NULL, NULL),
    ('Lista de AIR', 400, 401, false, 'AIRList.aspx'),
    ('Por validar', 400, 402, true, 'ValidarList.aspx'),
    ('Por dictaminar', 400, 403, true, 'DictaminarList.aspx'),
    ('Autorizados', 400, 404, true, 'AutorizadoList.aspx'),
    ('Consultas', 400, 405, true, 'Consultas.aspx'),
    ('Actualización periódica', 400, 406, false, 'ActualizacionPeriodicaEdit.aspx'),
    ('Cuestionarios', NULL, 500, NULL, NULL),
    ('Calculadora de impacto', 500, 501, false, 'OpcionCalculadora.aspx'),
    ('Alto impacto', 500, 502, false, 'CuestionarioAltoImpacto.aspx'),
    ('Impacto moderado', 500, 503, false, 'CuestionarioImpactoMedio.aspx'),
    ('Emergencia', 500, 504, false, 'CuestionarioEmergencia.aspx');

INSERT INTO usuariopermiso (codigousuario, codigomenu, escritura, lectura)
SELECT u.codigo, m.codigo, true, true FROM usuario u CROSS JOIN menu m WHERE u.login = 'admin';
